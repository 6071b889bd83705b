using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// This command calls the vendor homepage
	/// </summary>
	[TypeGuid("{96897ABE-7708-40af-B691-002366D5CACF}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_development_system.htm")]
	[AssociatedOnlineHelpTopic("core.Onlinehelp.help.chm::/f_help.htm")]
	public class www3sSoftwareComCommand : WebCommand
	{

		#region WebCommand overrides

		/// <summary>
		/// Returns the localized command name 
		/// </summary>
		public override string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "wwwELREVIACom"); }
		}

		/// <summary>
		/// Returns the URL which should be called by the given command.
		/// </summary>
		protected override string URL
		{
			// The vendor homepage opened by this command.
			get { return "https://www.elrevia.com"; }
		}

		#endregion
	}
}

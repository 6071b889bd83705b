/*
 * Declares a hidden help-category web command; its name is a localized string resource, and
 * running it makes the WebCommand base open a fixed partner web address.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{E44F7974-9393-45ed-8A51-8380331A4683}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_development_system.htm")]
	[AssociatedOnlineHelpTopic("core.Onlinehelp.help.chm::/f_help.htm")]
	public class wwwAutomationAllianceComCommand : WebCommand
	{
		/// <summary>
		/// Retrieves the name
		/// </summary>
		public override  string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "wwwAutomationAllianceCom"); }
		}

		/// <summary>
		/// Retrieves the URL
		/// </summary>
		override protected string URL 
		{
			get { return "http://www.partner-program.example"; }
		}

		/// <summary>
		/// Makes the command invisible
		/// </summary>
		public override bool IsVisible(bool bContextMenu)
		{
			// Returning false for both menus and context menus hides it wherever IsVisible is
			// consulted.
			return false;
		}
	}
}

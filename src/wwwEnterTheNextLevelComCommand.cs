/*
 * Declares a hidden help-category web command; its name is a localized string resource, and
 * running it makes the WebCommand base open a fixed campaign web address.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{4c49ab7e-91a6-46ff-8bdb-72662497d2b8}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_development_system.htm")]
	[AssociatedOnlineHelpTopic("core.Onlinehelp.help.chm::/f_help.htm")]
	public class wwwEnterTheNextLevelComCommand : WebCommand
	{
		/// <summary>
		/// Retrieves the name
		/// </summary>
		public override  string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "wwwEnterTheNextLevelCom"); }
		}

		/// <summary>
		/// Retrieves the URL
		/// </summary>
		override protected string URL 
		{
			get { return "http://www.product-campaign.example"; }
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

/*
 * Closes every editor-like view. It appears outside context menus, is enabled while at least one
 * editor-like view exists, and is the only close command here with an icon.
 */
using System.Collections.Generic;
using System.Drawing;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{7053192D-1CFA-40ad-B4B2-6E838C362B6A}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_close_all_editors.htm")]
	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Close_All_Editors.htm")]
	public class CloseAllEditorsCommand : AbstractCloseEditorsCommand
	{
		public override string Description { get { return Strings.CloseAllEditorsCommandDescription; } }
		public override string Name { get { return Strings.CloseAllEditorsCommandName; } }
		
		public override Icon SmallIcon
		{
			// The icon is fetched through the resource manager by this type and resource name on
			// each access; the base class returns the same call for LargeIcon.
			get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.Frame.Resources.CloseAllEditorsSmall.ico"); }
		}

		public override string[] BatchCommand { get { return BATCH_COMMAND; } }
		
		protected override bool DependsOnActiveEditor { get { return false; } }
		
		/// <summary>
		/// The enumeration is returned as is, so Enabled and ExecuteBatch each walk it anew.
		/// </summary>
		protected override IEnumerable<IView> GetViewsToClose()
		{
			return Common.EnumerateEditorLikeViews();
		}

		#region Data
		
		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "closealleditors" };
		
		#endregion
	}
}

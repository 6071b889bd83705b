/*
 * Closes every editor-like view except the one in front. Because DependsOnActiveEditor is true,
 * the command appears only in the editor context menu, and it is disabled when only the front view
 * is open.
 */
using System.Collections.Generic;
using System.Drawing;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{E689224F-106C-4145-B788-B2F66AC66A20}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_close_all_editor_but_this.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/close_all_editors_but_this.htm")]
	public class CloseAllEditorsButThisCommand : AbstractCloseEditorsCommand
	{
		public override string Name { get { return Strings.CloseAllEditorsButThisCommandName; } }
		public override string Description { get { return Strings.CloseAllEditorsButThisCommandDescription; } }
		
		public override Icon SmallIcon
		{
			get { return null; }
		}
		
		public override string[] BatchCommand { get { return BATCH_COMMAND; } }
		
		protected override bool DependsOnActiveEditor { get { return true; } }
		
		/// <summary>
		/// Views are compared by reference with the front view. If the front view is null, every
		/// enumerated view differs from it and is yielded, so all editor-like views are closed.
		/// </summary>
		protected override IEnumerable<IView> GetViewsToClose()
		{
			foreach (IView view in Common.EnumerateEditorLikeViews())
				if (view != Common.EditorLikeViewInFront)
					yield return view;
		}

		#region Data
		
		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "closealleditorsbutthis" };
		
		#endregion
	}
}

/*
 * Closes only the editor-like view in front. It appears only in the editor context menu and is
 * disabled when no editor-like view is in front, because GetViewsToClose then yields nothing.
 */
using System.Collections.Generic;
using System.Drawing;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{6C40286F-CFB5-414f-B204-04A8CC91F403}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_close_editor.htm")]
	public class CloseEditorCommand : AbstractCloseEditorsCommand
	{
		public override string Description { get { return Strings.CloseEditorCommandDescription; } }
		public override string Name { get { return Strings.CloseEditorCommandName; } }
		
		public override Icon SmallIcon
		{
			get { return null; }
		}
		
		public override string[] BatchCommand { get { return BATCH_COMMAND; } }

		protected override bool DependsOnActiveEditor { get { return true; } }
		
		/// <summary>
		/// Yields at most one view, and yields nothing when the front view is null.
		/// </summary>
		protected override IEnumerable<IView> GetViewsToClose()
		{
			IView view = Common.EditorLikeViewInFront;
			if (view != null)
				yield return view;
		}
		
		#region Data

		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "closeeditor" };
		
		#endregion
	}
}

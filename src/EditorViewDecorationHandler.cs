/*
 * Implements the editor-view decoration interface by forwarding every info-panel call unchanged to
 * the view manager given at construction. These calls add, remove or check for a panel on an
 * editor view, identified by tag. The class keeps no state of its own beyond that manager
 * reference.
 */
using System;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	internal class EditorViewDecorationHandler : IEditorViewDecorationHandler
	{
		public IViewManager ViewManager { get; private set; }

		/// <summary>
		/// The manager is stored without a null check, so a null manager fails only on the first
		/// forwarded call.
		/// </summary>
		public EditorViewDecorationHandler(IViewManager viewMgr)
		{
			this.ViewManager = viewMgr;
		}

		#region IEditorViewDecorationHandler Members
		public void AddInfoPanel(IEditorView editorView, string text, Severity severity, EventHandler clickEventHandler, object tag)
		{
			ViewManager.AddInfoPanel(editorView, text, severity, clickEventHandler, tag);
		}

		public void RemoveInfoPanel(IEditorView editorView, object tag)
		{
			this.ViewManager.RemoveInfoPanel(editorView, tag);
		}

		public bool ExistsInfoPanel(IEditorView editorView, object tag)
		{
			return this.ViewManager.ExistsInfoPanel(editorView, tag);
		}
		#endregion
	}
}

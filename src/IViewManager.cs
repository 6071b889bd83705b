/*
 * Declares the frame's contract for opening, finding, arranging, persisting and closing views and
 * editor views. It holds no implementation. Editor views can be looked up by meta object stub, or
 * by a project handle plus an object Guid, and view factories are chosen by Guid. Window layout
 * can be exported as two strings through the out overload of SaveViews and passed back in through
 * the matching LoadViews overload. Events report opening, closing and activation, with
 * cancel-style handler types on the opening and closing events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
    interface IViewManager
    {
        /// <summary>
        /// floatingRect is nullable, so a caller can open an editor view without giving a floating
        /// position.
        /// </summary>
        IEditorView OpenEditorView(IMetaObjectStub mos, Guid factoryGuid, string stInstanceData, Rectangle? floatingRect);
        IEditorView[] GetEditorViews();
        IEditorView[] GetEditorViews(IMetaObjectStub mos);
        IEditorView[] GetEditorViews(int nProjectHandle, Guid objectGuid);
        IView OpenView(Guid factoryGuid, string stInstanceData, bool expandTemporarily);
        void FlashView(IView view);
        void CloseView(IView view);
        void CloseAllNonDocuments();
        IView[] GetViews();
        IView[] GetViews(Guid factoryGuid);
        IView ActiveView { get; set; }
        IEditorView EditorViewInFront { get; set; }
        IView ViewInFront { get; set; }
        IEnumerable<IView> ViewHistory { get; }
        IViewInfo GetViewInfo(IView view);
        ViewVisibility GetVisibility(IView viewOrEditorView);
        void UpdateCaption(IView view);
        Guid SelectEditorViewFactory(IMetaObjectStub mos);
        void NextEditorView();
        void PreviousEditorView();
        void NextPane();
        void PreviousPane();
        bool CanNewHorizontalTabGroup { get; }
        bool CanNewVerticalTabGroup { get; }
        bool CanFloat { get; }
        bool CanDock { get; }
        bool CanAutoHide { get; }
        bool IsAutoHidden { get; }
        void NewHorizontalTabGroup();
        void NewVerticalTabGroup();
        void Float();
        void Dock();
        void AutoHide();
        void LoadViews();
        /// <summary>
        /// The first two parameters line up, in order, with the two out strings of SaveViews below.
        /// </summary>
        void LoadViews(string viewInfoTable, string dockingManager, bool retainCurrentViewPositions, bool evaluateViewStartupConfiguration);
        void SaveViews();
        void SaveViews(out string viewInfoTable, out string dockingManager);
        void LoadEditorViews();
        void SaveEditorViews();
        /// <summary>
        /// The open reason is set through this pair of calls rather than passed as an argument to
        /// OpenView or OpenEditorView.
        /// </summary>
        void SetOpenViewReason(OpenViewReason reason);
        void ResetOpenViewReason();
        void ResetWindowLayout();
        bool DuringDocking { get; }
        bool HandleLButtonDown(Control control, MouseEventArgs e);
        bool HandleLButtonUp(Control control, MouseEventArgs e);
        bool ConsiderOccasionalViews { get; set; }
        /// <summary>
        /// The getter and the setter both take the inner flag, so a rectangle read with one flag
        /// value should be written back with the same value.
        /// </summary>
        Rectangle GetFloatingRectangle(IView view, bool inner);
        void SetFloatingRectangle(IView view, Rectangle rect, bool inner);
        void AddInfoPanel(IEditorView editorView, string text, Severity severity, EventHandler clickEventHandler, object tag);
        void RemoveInfoPanel(IEditorView editorView, object tag);
        bool ExistsInfoPanel(IEditorView editorView, object tag);
        event ViewCancelEventHandler ViewOpening;
        event ViewEventHandler ViewOpened;
        event ViewCancelEventHandler ViewClosing;
        event ViewEventHandler ViewClosed;
        event ModalViewCancelEventHandler ModalViewOpening;
        event EventHandler ActiveViewChanged;
    }
}

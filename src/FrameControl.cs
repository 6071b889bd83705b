/*
 * Builds SandBar toolbars from a toolbar structure by walking it as a visitor, and keeps a small
 * record of per-view restore data. Visit(ToolbarStructure) hands each toolbar back to the builder.
 * Visit(Toolbar) creates a ToolBar, registers it with the manager, docks it in the top container
 * and then visits its items while it is the current toolbar. Items are added to that current
 * toolbar and read a begin-group flag that a separator sets and the next created item clears.
 * Clicks, popups and combo box commits all go to the handler delegates passed to the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TD.SandDock;
using TD.SandBar;

using CmdMgr = PELTELOR.ElreVia.Core.Commands;
using ToolBar = TD.SandBar.ToolBar;
using DockSituation = TD.SandDock.DockSituation;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Button visits only work inside a toolbar visit, because they add to the current toolbar.
	/// </summary>
	internal class ToolbarBuilder : IToolbarVisitor
	{
		#region Ctor

		/// <summary>
		/// All seven arguments are required, and any null one throws ArgumentNullException before
		/// any field is stored.
		/// </summary>
		public ToolbarBuilder(SandBarManager sandBarManager, EventHandler activateHandler, MenuItemBase.BeforePopupEventHandler beforePopupListCommandHandler, 
			EventHandler beforePopupTextCommandHandler, System.Windows.Forms.MouseEventHandler mouseMoveHandler, EventHandler mouseLeaveHandler, Keyboard keyboard)
		{
			if (sandBarManager == null)
				throw new ArgumentNullException("sandBarMgr");
			if (activateHandler == null)
				throw new ArgumentNullException("activateHandler");
			if (beforePopupListCommandHandler == null)
				throw new ArgumentNullException("beforePopupListCommandHandler");
			if (beforePopupTextCommandHandler == null)
				throw new ArgumentNullException("beforePopupTextCommandHandler");
			if (mouseMoveHandler == null)
				throw new ArgumentNullException("mouseMoveHandler");
			if (mouseLeaveHandler == null)
				throw new ArgumentNullException("mouseLeaveHandler");
            if (keyboard == null)
                throw new ArgumentNullException("keyboard");

			_sandBarManager = sandBarManager;
			_activateHandler = activateHandler;
			_beforePopupListCommandHandler = beforePopupListCommandHandler;
			_beforePopupTextCommandHandler = beforePopupTextCommandHandler;
			_mouseMoveHandler = mouseMoveHandler;
			_mouseLeaveHandler = mouseLeaveHandler;
            _keyboard = keyboard;
		}

		#endregion

		#region Public interface

		public void Visit(ToolbarStructure item)
		{
			foreach (Toolbar toolbar in item.Toolbars)
			{
				toolbar.Accept(this);
			}
		}

		public void Visit(Toolbar item)
		{
			// A hidden toolbar produces no control and takes no dock line, and its items are never
			// visited.
			if (item.Visible)
			{
				_currentToolBar = new ToolBar();
				_currentToolBar.Name = item.Name;
				_currentToolBar.DrawActionsButton = false;
				// Each built toolbar takes the next dock line, counted across every Visit call on
				// this builder: the first visible toolbar gets 1, the second gets 2, and so on.
				_currentToolBar.DockLine = ++_nCount;
				_currentToolBar.Guid = item.Guid;
				_currentToolBar.Visible = false;
				_currentToolBar.MouseMove += _mouseMoveHandler;
				_currentToolBar.MouseLeave += _mouseLeaveHandler;
				_sandBarManager.AddToolbar(_currentToolBar);
				Control topPanel = _sandBarManager.FindSuitableContainer(DockStyle.Top);
				topPanel.Controls.Add(_currentToolBar);

				foreach (ToolbarItem toolbarItem in item.Items)
				{
					toolbarItem.Accept(this);
				}
                // The current toolbar exists only while this loop runs.
                _currentToolBar = null;
            }
			// not visible, ignore it
		}

		public void Visit(ToolbarButton item)
		{
			// The command kind picks the control: a list command becomes a drop-down menu, a text
			// command a combo box and any other command a plain button, while an unknown GUID
			// (null command) adds nothing. A command that is both a list and a text command is
			// treated as a list, because that test comes first.
			CmdMgr.ICommand theCommand = APEnvironment.Engine.CommandManager.GetCommand(item.CommandGuid);
			if (theCommand is CmdMgr.IListCommand)
			{
				DropDownMenuItem itemDD = new DropDownMenuItem();
				itemDD.Icon = theCommand.SmallIcon;
				itemDD.Activate += _activateHandler;
                itemDD.BeforePopup += _beforePopupListCommandHandler;
                // The activate and popup handlers get the toolbar item as sender and can read the
                // ToolbarButton from its Tag.
                itemDD.Tag = item;
				itemDD.BeginGroup = _bBeginGroup;
                itemDD.ToolTipText = Common.SafeGetToolTipText(item.CommandGuid, theCommand, _keyboard);
                // Clearing the flag here means only the first item after a separator starts a
                // group.
                _bBeginGroup = false;
				_currentToolBar.Items.Add(itemDD);
			}
			else if (theCommand is CmdMgr.ITextCommand)
			{
				ComboBoxItem itemCB = new ComboBoxItem();
                itemCB.ComboBox.DropDown += _beforePopupTextCommandHandler;
                itemCB.ComboBox.SelectedIndexChanged += OnComboBoxSelectedIndexChanged;
                itemCB.ComboBox.KeyPress += OnComboBoxKeyPress;
				// The inner ComboBox points back to its ComboBoxItem, so the combo handlers below
				// pass the item, not the raw control, to the activate handler. That item's Tag
				// then holds the ToolbarButton, as it does for the other kinds.
				itemCB.ComboBox.Tag = itemCB;
				itemCB.BeginGroup = _bBeginGroup;
                
                // A command manager that implements ICommandManager3 decides the style for each
                // GUID; otherwise the command's own DropDownListStyle is used.
                CmdMgr.DropDownListStyle style = APEnvironment.Engine.CommandManager is ICommandManager3 ? ((ICommandManager3)APEnvironment.Engine.CommandManager).GetTextCommandDropDownListStyle(item.CommandGuid) : ((CmdMgr.ITextCommand)theCommand).DropDownListStyle;

                switch (style)
                {
                    case CmdMgr.DropDownListStyle.DropDownList:
                        itemCB.DropDownStyle = ComboBoxStyle.DropDownList;
                        break;
                    case CmdMgr.DropDownListStyle.Unsorted:
                    // Sorted, Unsorted and any unknown style give an editable drop-down.
                    default:
                        itemCB.DropDownStyle = ComboBoxStyle.DropDown;
                        break;
                }

				itemCB.Tag = item;
                itemCB.ToolTipText = Common.SafeGetToolTipText(item.CommandGuid, theCommand, _keyboard);
                itemCB.MinimumControlWidth = 160;
                _bBeginGroup = false;
				_currentToolBar.Items.Add(itemCB);
			}
			else if (theCommand != null)
			{
				ButtonItem itemBtn = new ButtonItem();
				itemBtn.Icon = theCommand.SmallIcon;
				itemBtn.Activate += _activateHandler;
				itemBtn.Tag = item;
				itemBtn.BeginGroup = _bBeginGroup;
                itemBtn.ToolTipText = Common.SafeGetToolTipText(item.CommandGuid, theCommand, _keyboard);
                _bBeginGroup = false;
                _currentToolBar.Items.Add(itemBtn);
			}
		}

        /// <summary>
        /// Any selection change, by mouse or by keys, counts as activating the command, with the
        /// ComboBoxItem as sender.
        /// </summary>
        private void OnComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            _activateHandler.Invoke(((Control)sender).Tag, EventArgs.Empty);
        }
        private void OnComboBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter returns focus to a view and then activates the command, Escape (27) only
            // returns focus, and other keys are typed normally.
            if (e.KeyChar == '\r')
            {
                RestoreFocus();
                _activateHandler.Invoke(((Control)sender).Tag, EventArgs.Empty);
            }
            else if (e.KeyChar == 27)
            {
                RestoreFocus();
            }
        }
        /// <summary>
        /// Focus goes to the editor view in front if there is one, else to the first of the frame's
        /// views; with no views, focus is left unchanged.
        /// </summary>
        private void RestoreFocus()
        {
            if (APEnvironment.Engine.Frame.EditorViewInFront != null)
            {
                APEnvironment.Engine.Frame.ActiveView = APEnvironment.Engine.Frame.EditorViewInFront;
            }
            else if (APEnvironment.Engine.Frame.GetViews().Length > 0)
            {
                APEnvironment.Engine.Frame.ActiveView = APEnvironment.Engine.Frame.GetViews()[0];
            }
        }
		public void Visit(ToolbarSeparator item)
		{
			// Several separators in a row still start only one group. If the next button's command
			// is missing, the flag stays set for the item after it.
			_bBeginGroup = true;
		}

		/// <summary>
		/// Slots add nothing to the built toolbar.
		/// </summary>
		public void Visit(ToolbarSlot item)
		{
        }
		#endregion

		#region Fields

		SandBarManager _sandBarManager;
		EventHandler _activateHandler;
		MenuItemBase.BeforePopupEventHandler _beforePopupListCommandHandler;
		EventHandler _beforePopupTextCommandHandler;
        System.Windows.Forms.MouseEventHandler _mouseMoveHandler;
        EventHandler _mouseLeaveHandler;
        Keyboard _keyboard;
        /// <summary>
        /// Set only while Visit(Toolbar) walks its items.
        /// </summary>
        ToolBar _currentToolBar;
		/// <summary>
		/// Set by a separator, then read and cleared by the next item created.
		/// </summary>
		bool _bBeginGroup;
		/// <summary>
		/// Counts the visible toolbars built so far and supplies their DockLine.
		/// </summary>
		int _nCount;

		#endregion
	}

	/// <summary>
	/// Holds a view's factory GUID and instance data, both fixed at construction, plus a settable
	/// collapse flag and the last dock situation.
	/// </summary>
	internal class ViewInfo : IViewInfo
	{
		internal ViewInfo(Guid factoryGuid, string stInstanceData)
		{
			_factoryGuid = factoryGuid;
			_stInstanceData = stInstanceData;
		}

		#region IViewInfo Members

		public Guid FactoryGuid
		{
			get { return _factoryGuid; }
		}

		public string InstanceData
		{
			get { return _stInstanceData; }
		}

		public bool OccViewWasCollapsed{get;set;}

        public DockSituation LastDockSituation { get; set; }


        Guid _factoryGuid;
		string _stInstanceData;

		#endregion
	}
}

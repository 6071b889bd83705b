/*
 * Turns a toolbar model into WinForms toolbars by acting as its visitor. Visit(ToolbarStructure)
 * asks each Toolbar to accept the builder. Visit(Toolbar) creates a ToolStrip in _currentToolBar,
 * lets each item accept the builder and hosts the result in the strip given to the constructor.
 * Visit(ToolbarButton) adds a control for each command to _currentToolBar, so it relies on
 * Visit(Toolbar) having set that field first. The handlers passed in are shared by all controls,
 * and each control's Tag identifies its model item.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Reporting;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	internal class LegacyToolbarBuilder : IToolbarVisitor
	{
		private ToolStrip _toolStrip;
		private EventHandler _activateHandler;
		private EventHandler _beforePopupListCommandHandler;
		private EventHandler _beforePopupTextCommandHandler;
		private MouseEventHandler _mouseDownHandler;
		private MouseEventHandler _mouseMoveHandler;
		private EventHandler _mouseLeaveHandler;
		private Keyboard _keyboard;
		/// <summary>
		/// Set afresh for each visible toolbar and filled by Visit(ToolbarButton); after a toolbar
		/// is done it still refers to that last strip.
		/// </summary>
		private ToolStrip _currentToolBar;

		public LegacyToolbarBuilder(ToolStrip toolStrip,
			EventHandler activateHandler, EventHandler beforePopupListCommandHandler, EventHandler beforePopupTextCommandHandler,
			MouseEventHandler mouseDownHandler, MouseEventHandler mouseMoveHandler, EventHandler mouseLeaveHandler, Keyboard keyboard)
		{
			#region Preconditions
			if (toolStrip == null) throw new ArgumentNullException("toolStrip");
			if (activateHandler == null) throw new ArgumentNullException("activateHandler");
			if (beforePopupListCommandHandler == null) throw new ArgumentNullException("beforePopupListCommandHandler");
			if (beforePopupTextCommandHandler == null) throw new ArgumentNullException("beforePopupTextCommandHandler");
			if (mouseDownHandler == null) throw new ArgumentNullException("mouseDownHandler");
			if (mouseMoveHandler == null) throw new ArgumentNullException("mouseMoveHandler");
			if (mouseLeaveHandler == null) throw new ArgumentNullException("mouseLeaveHandler");
			if (keyboard == null) throw new ArgumentNullException("keyboard");
			#endregion

			_toolStrip = toolStrip;
			_activateHandler = activateHandler;
			_beforePopupListCommandHandler = beforePopupListCommandHandler;
			_beforePopupTextCommandHandler = beforePopupTextCommandHandler;
			_mouseDownHandler = mouseDownHandler;
			_mouseMoveHandler = mouseMoveHandler;
			_mouseLeaveHandler = mouseLeaveHandler;
			_keyboard = keyboard;
		}

		#region IToolbarVisitor Members

		public void Visit(ToolbarStructure item)
		{
			foreach (Toolbar toolbar in item.Toolbars)
			{
				toolbar.Accept(this);
			}
		}

		public void Visit(Toolbar item)
		{
			if (item.Visible)
			{
				// A hidden toolbar gets no strip, and its items are never visited.
				_currentToolBar = new ToolStrip();
				_currentToolBar.Name = item.Name;
				_currentToolBar.Visible = false;

				_currentToolBar.MouseDown += _mouseDownHandler;
				_currentToolBar.MouseMove += _mouseMoveHandler;
				_currentToolBar.MouseLeave += _mouseLeaveHandler;

				foreach (ToolbarItem tbItem in item.Items)
				{
					tbItem.Accept(this);
				}

				// Each visible toolbar built is hosted in the strip passed to the constructor.
				_toolStrip.Items.Add(new ToolStripControlHost(_currentToolBar));
			}

			// set owner, Index
			int i = 0;
			// This runs for hidden toolbars too, so every item gets its owner and its position,
			// e.g. the third item gets index 2.
			foreach (ToolbarItem tbItem in item.Items)
			{
				tbItem.SetOwnerAndIndex(item, i++);
			}
		}

		public void Visit(ToolbarButton item)
		{
			// If no command is found for the GUID, none of the branches below match and the button
			// gets no control.
			ICommand cmd = APEnvironment.Engine.CommandManager.GetCommand(item.CommandGuid);

			// List commands are checked before text commands, and both before the plain button
			// case. So a command that is both becomes a drop-down button.
			if (cmd is IListCommand)
			{
				ToolStripDropDownButton lbCommand = new ToolStripDropDownButton();
				lbCommand.Image = cmd.SmallIcon.ToBitmap();
				lbCommand.Click += _activateHandler;
				lbCommand.DropDownOpening += _beforePopupListCommandHandler;
				// The shared handlers use Tag to find which ToolbarButton fired.
				lbCommand.Tag = item;
				lbCommand.ToolTipText = Common.SafeGetToolTipText(item.CommandGuid, cmd, _keyboard);

				_currentToolBar.Items.Add(lbCommand);
			}
			else if (cmd is ITextCommand)
			{
				ToolStripComboBox tcCommand = new ToolStripComboBox();
				tcCommand.ComboBox.DropDown += _beforePopupTextCommandHandler;
				tcCommand.ComboBox.SelectedIndexChanged += OnComboBoxSelectedIndexChanged;
				tcCommand.ComboBox.KeyPress += OnComboBoxKeyPress;
				// The inner ComboBox points back to its ToolStripComboBox host. The combo handlers
				// therefore pass the host to _activateHandler, and the host's Tag holds the
				// ToolbarButton.
				tcCommand.ComboBox.Tag = tcCommand;

				DropDownListStyle dropDownListStyle;
				// When the command manager implements ICommandManager3, it decides the style;
				// otherwise the command itself decides.
				if (APEnvironment.Engine.CommandManager is ICommandManager3)
				{
					dropDownListStyle = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetTextCommandDropDownListStyle(item.CommandGuid);
				}
				else
				{
					dropDownListStyle = ((ITextCommand)cmd).DropDownListStyle;
				}

				// Only DropDownList yields a non-editable list; any other style gives an editable
				// combo box.
				switch (dropDownListStyle)
				{
					case DropDownListStyle.DropDownList:
						tcCommand.DropDownStyle = ComboBoxStyle.DropDownList;
						break;
					default:
						tcCommand.DropDownStyle = ComboBoxStyle.DropDown;
						break;
				}

				tcCommand.Tag = item;
				tcCommand.ToolTipText = Common.SafeGetToolTipText(item.CommandGuid, cmd, _keyboard);

				_currentToolBar.Items.Add(tcCommand);
			}
			else if (cmd != null)
			{
				ToolStripButton pbCommand = new ToolStripButton();
				pbCommand.Image = cmd.SmallIcon.ToBitmap();
				pbCommand.Click += _activateHandler;
				pbCommand.Tag = item;
				pbCommand.ToolTipText = Common.SafeGetToolTipText(item.CommandGuid, cmd, _keyboard);

				_currentToolBar.Items.Add(pbCommand);
			}
		}

		private void OnComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			// The sender is the inner ComboBox, and its Tag is the ToolStripComboBox, so that host
			// is what reaches the activate handler.
			_activateHandler.Invoke(((Control)sender).Tag, EventArgs.Empty);
		}

		private void OnComboBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter (13) returns focus to a view and then activates the command. Escape (27) only
			// returns focus. Other keys are left alone.
			switch ((int)e.KeyChar)
			{
				case 13:
					this.RestoreFocus();
					_activateHandler.Invoke(((Control)sender).Tag, EventArgs.Empty);
					break;
				case 27:
					this.RestoreFocus();
					break;
			}
		}

		/// <summary>
		/// Prefers the editor view in front, else the first view. If there are no views, focus
		/// stays where it is.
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

		/// <summary>
		/// Separators add no control to the strip.
		/// </summary>
		public void Visit(ToolbarSeparator item)
		{
		}

		public void Visit(ToolbarSlot item)
		{
			// not necessary here
		}

		#endregion
	}
}

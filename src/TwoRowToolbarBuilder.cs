/*
 * Fills two tool strips by visiting a toolbar structure: the first visible toolbar goes into the
 * first strip and every later visible toolbar into the second. Each toolbar button becomes a
 * drop-down button, a combo box or a plain button depending on the command type, and is wired to
 * the handlers given to the constructor. A separator is placed before an item when a toolbar
 * separator was visited since the last added item. _currentToolBar is never reset, so reusing an
 * instance would send every toolbar to the second strip.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	using Commands = PELTELOR.ElreVia.Core.Commands;
	internal class TwoRowToolbarBuilder : IToolbarVisitor
	{
		public TwoRowToolbarBuilder(ToolStrip firstToolStrip, ToolStrip secondToolStrip, EventHandler activateHandler, EventHandler beforePopupListCommandHandler, EventHandler beforePopupTextCommandHandler, EventHandler afterPopupTextCommandHandler, MouseEventHandler mouseMoveHandler, EventHandler mouseLeaveHandler, Keyboard keyboard)
		{
			if (firstToolStrip == null)
				throw new ArgumentNullException("firstToolStrip");
			if (secondToolStrip == null)
				throw new ArgumentNullException("secondToolStrip");
			if (activateHandler == null)
				throw new ArgumentNullException("activateHandler");
			if (beforePopupListCommandHandler == null)
				throw new ArgumentNullException("beforePopupListCommandHandler");
			if (beforePopupTextCommandHandler == null)
				throw new ArgumentNullException("beforePopupTextCommandHandler");
			if (afterPopupTextCommandHandler == null)
				throw new ArgumentNullException("afterPopupTextCommandHandler");
			if (mouseMoveHandler == null)
				throw new ArgumentNullException("mouseMoveHandler");
			if (mouseLeaveHandler == null)
				throw new ArgumentNullException("mouseLeaveHandler");
			if (keyboard == null)
				throw new ArgumentNullException("keyboard");
			_firstToolStrip = firstToolStrip;
			// Existing items are dropped as soon as the builder is created, before any Visit.
			_firstToolStrip.Items.Clear();
			_secondToolStrip = secondToolStrip;
			_secondToolStrip.Items.Clear();
			_activateHandler = activateHandler;
			_beforePopupListCommandHandler = beforePopupListCommandHandler;
			_beforePopupTextCommandHandler = beforePopupTextCommandHandler;
			_afterPopupTextCommandHandler = afterPopupTextCommandHandler;
			_mouseMoveHandler = mouseMoveHandler;
			_mouseLeaveHandler = mouseLeaveHandler;
			_keyboard = keyboard;
		}

		#region IToolbarVisitor-Member

		public void Visit(ToolbarStructure item)
		{
			foreach (Toolbar t in item.Toolbars)
			{
				t.Accept(this);
			}
		}

		public void Visit(Toolbar item)
		{
			if (item.Visible)
			{
				// Example: for toolbars A (visible), B (hidden), C (visible) and D (visible), A
				// fills the first strip, C and D both go into the second, and B adds nothing.
				if (_currentToolBar == null)
					_currentToolBar = _firstToolStrip;
				else
					_currentToolBar = _secondToolStrip;
				// The hidden label carries the toolbar name, prefixed with five spaces, as the
				// first entry of that toolbar's run on the strip.
				ToolStripLabel sl = new ToolStripLabel();
				sl.Text = string.Format("     {0}", item.Name);
				sl.Visible = false;
				_currentToolBar.Items.Add(sl);
				foreach (ToolbarItem ti in item.Items)
				{
					ti.Accept(this);
				}
			}
			// Owner and index are set for every toolbar, hidden ones included, and the index
			// counts every item in the list.
			int nIndex = 0;
			foreach (ToolbarItem ti in item.Items)
			{
				ti.SetOwnerAndIndex(item, nIndex++);
			}
		}

		public void Visit(ToolbarButton item)
		{
			Commands.ICommand command = APEnvironment.Engine.CommandManager.GetCommand(item.CommandGuid);//command is null if a command line command was imported
			// A null command matches none of the branches, so the button is skipped and any
			// pending separator stays pending for the next added item.
			if (command is Commands.IListCommand)
			{
				ToolStripDropDownButton ddbItem = new ToolStripDropDownButton();
				ddbItem.Image = command.SmallIcon != null ? command.SmallIcon.ToBitmap() : null;
				ddbItem.Click += _activateHandler;
				ddbItem.MouseMove += _mouseMoveHandler;
				ddbItem.MouseLeave += _mouseLeaveHandler;
				ddbItem.DropDownOpening += _beforePopupListCommandHandler;
				ddbItem.Tag = item;
				// The separator is added before the item and the flag is then cleared, so
				// consecutive separators in the structure produce just one.
				if (_bBeginGroup)
					_currentToolBar.Items.Add(new ToolStripSeparator());
				ddbItem.ToolTipText = Common.SafeGetToolTipText(item.CommandGuid, command, _keyboard);
				_bBeginGroup = false;
				_currentToolBar.Items.Add(ddbItem);
			}
			else if (command is Commands.ITextCommand)
			{
				ToolStripComboBox cmbItem = new ToolStripComboBox();
				cmbItem.ComboBox.DropDown += _beforePopupTextCommandHandler;
				cmbItem.ComboBox.DropDownClosed += _afterPopupTextCommandHandler;
				cmbItem.ComboBox.SelectedIndexChanged += OnComboBoxSelectedIndexChanged;
				cmbItem.ComboBox.KeyPress += OnComboBoxKeyPress;
				cmbItem.MouseMove += _mouseMoveHandler;
				cmbItem.MouseLeave += _mouseLeaveHandler;
				// The inner ComboBox's Tag points to its ToolStripComboBox, which the key and
				// selection handlers pass on; the ToolStripComboBox's own Tag holds the toolbar
				// item.
				cmbItem.ComboBox.Tag = cmbItem;
				if (_bBeginGroup)
					_currentToolBar.Items.Add(new ToolStripSeparator());
				Commands.DropDownListStyle ddls;
				// The command manager's style is preferred when it supports ICommandManager3;
				// otherwise the text command's own setting is used.
				var commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
				if (commandManager3 != null)
					ddls = commandManager3.GetTextCommandDropDownListStyle(item.CommandGuid);
				else
					ddls = ((Commands.ITextCommand)command).DropDownListStyle;
				if (ddls== Commands.DropDownListStyle.DropDownList)
					cmbItem.DropDownStyle = ComboBoxStyle.DropDownList;
				else
					cmbItem.DropDownStyle = ComboBoxStyle.DropDown;
				cmbItem.Tag = item;
				cmbItem.ToolTipText = Common.SafeGetToolTipText(item.CommandGuid, command, _keyboard);
				_bBeginGroup = false;
				_currentToolBar.Items.Add(cmbItem);
			}
			else if (command != null)
			{
				CustomToolStripButton btnItem = new CustomToolStripButton();
				btnItem.Image = command.SmallIcon != null ? command.SmallIcon.ToBitmap() : null;
				btnItem.Click += _activateHandler;
				btnItem.MouseMove += _mouseMoveHandler;
				btnItem.MouseLeave += _mouseLeaveHandler;
				btnItem.Tag = item;
				if (_bBeginGroup)
					_currentToolBar.Items.Add(new ToolStripSeparator());
				btnItem.ToolTipText = Common.SafeGetToolTipText(item.CommandGuid, command, _keyboard);
				_bBeginGroup = false;
				_currentToolBar.Items.Add(btnItem);
			}
		}

		void OnComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			// The sender is the inner ComboBox, so the activate handler receives the
			// ToolStripComboBox rather than the combo box itself.
			_activateHandler(((Control)sender).Tag, EventArgs.Empty);
		}

		void OnComboBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter hands focus back to a view and then activates; Escape only hands focus back;
			// other keys do nothing here.
			if (e.KeyChar == '\r')
			{
				RestoreFocus();
				_activateHandler(((Control)sender).Tag, EventArgs.Empty);
			}
			else if (e.KeyChar == 27)//Escape
			{
				RestoreFocus();
			}
		}

		void RestoreFocus()
		{
			// The editor view in front wins, otherwise the first view from GetViews; with no
			// views, the active view is left unchanged.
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
			// Only sets a flag; the separator is created by the next item actually added to a
			// strip.
			_bBeginGroup = true;
		}

		public void Visit(ToolbarSlot item)
		{
		}
		#endregion

		private readonly ToolStrip _firstToolStrip;
		private readonly ToolStrip _secondToolStrip;
		private readonly EventHandler _activateHandler;
		private readonly EventHandler _beforePopupListCommandHandler;
		private readonly EventHandler _beforePopupTextCommandHandler;
		private readonly EventHandler _afterPopupTextCommandHandler;
		private readonly MouseEventHandler _mouseMoveHandler;
		private readonly EventHandler _mouseLeaveHandler;
		private ToolStrip _currentToolBar;
		/// <summary>
		/// Set by a separator and cleared when the next item is added; it is not reset between
		/// toolbars, so a trailing separator carries into the next one.
		/// </summary>
		private bool _bBeginGroup;
		private readonly Keyboard _keyboard;
	}
}

using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using Core = PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Commands;
using TD.SandBar;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	#region ToolbarHandler

	/// <summary>
	/// Handles toolbar buttons and commands.
	/// </summary>
	internal class ToolbarHandler
	{
		readonly ToolStrip _firstToolStrip;
		readonly ToolStrip _secondToolStrip;
		readonly Customization _customization;
		readonly EventHandler _activateHandler;
		readonly EventHandler _beforePopupListCommandHandler;
		readonly EventHandler _beforePopupTextCommandHandler;
		readonly EventHandler _afterPopupTextCommandHandler;
		readonly EventHandler _mouseActivateHandler;
		readonly MouseEventHandler _mouseMoveHandler;
		readonly EventHandler _mouseLeaveHandler;
		long _nLastUpdateTicks;
		readonly ComplexBitmapCache _bitmapCache = new ComplexBitmapCache();
		int _nLengthyOperationLevel;
		ICommand _selectedCommand;
		ICustomizedCommand _selectedCustomizedCommand;
		bool _duringSetTextCommandText;
		int _textCommandCurrentlyDroppedDown;
		IView _activeViewDuringLastUpdate;
		ToolStripComboBox _lastFocusedTSC;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="firstToolStrip">The first toolbar to handle.</param>
		/// <param name="secondToolStrip">The second toolbar to handle.</param>
		/// <param name="customization">The customization which holds the structure of the toolbar and the keyboard settings.</param>
		public ToolbarHandler(ToolStrip firstToolStrip, ToolStrip secondToolStrip, Customization customization)
		{
			_firstToolStrip = firstToolStrip ?? throw new ArgumentNullException(nameof(firstToolStrip));
			_secondToolStrip = secondToolStrip ?? throw new ArgumentNullException(nameof(secondToolStrip));

			_customization = customization ?? throw new ArgumentNullException(nameof(customization));
			_activateHandler = new EventHandler(OnActivate);
			_beforePopupListCommandHandler = new EventHandler(OnBeforePopupListCommand);
			_beforePopupTextCommandHandler = new EventHandler(OnBeforePopupTextCommand);
			_afterPopupTextCommandHandler = new EventHandler(OnAfterPopupTextCommand);
			_mouseActivateHandler = new EventHandler(OnToolBarMouseActivate);
			_mouseMoveHandler = new MouseEventHandler(OnToolBarMouseMove);
			_mouseLeaveHandler = new EventHandler(OnToolBarMouseLeave);
			_duringSetTextCommandText = false;

			if (firstToolStrip is CustomToolStrip toolStrip)
				toolStrip.Activated += _mouseActivateHandler;
			if (secondToolStrip is CustomToolStrip toolStrip2)
				toolStrip2.Activated += _mouseActivateHandler;
		}

		internal IView ActiveViewDuringLastUpdate
		{
			get { return _activeViewDuringLastUpdate; }
		}

		/// <summary>
		/// Last selected command.
		/// </summary>
		public ICommand SelectedCommand
		{
			get
			{
				return _selectedCommand;
			}
		}

		/// <summary>
		/// Last selected command.
		/// </summary>
		public ICustomizedCommand SelectedCustomizedCommand
		{
			get
			{
				return _selectedCustomizedCommand;
			}
		}

		/// <summary>
		/// Run this method after the toolbar display has changed, e.g. new buttons must be shown.
		/// </summary>
		public void Rebuild()
		{
			// Well, why Accept as pattern is used here ... its working but i do not see the beneift ...
			IToolbarVisitor visitor = new TwoRowToolbarBuilder(_firstToolStrip, _secondToolStrip,
				_activateHandler, _beforePopupListCommandHandler, _beforePopupTextCommandHandler, _afterPopupTextCommandHandler,
				_mouseMoveHandler, _mouseLeaveHandler, _customization.Keyboard);
			_customization.ToolbarStructure.Accept(visitor);

			try
			{
				UpdateSeperatorVisibility();
			}
			catch
			{
			}

			_secondToolStrip.Visible = !Common.LegacyToolBarHandling;
		}

		#region handle seperators
		/// <summary>
		/// Updates all seperator toolbar items that they are not showen wrong
		/// </summary>
		private void UpdateSeperatorVisibility()
		{
			//handle both toolbars
			UpdateSeperatorVisibility(_firstToolStrip);
			UpdateSeperatorVisibility(_secondToolStrip);
		}

		/// <summary>
		/// Updates all seperator toolbar items that they are not showen wrong
		/// </summary>
		private void UpdateSeperatorVisibility(ToolStrip toolStrip)
		{
			//flag that a seperator is before
			bool bSeperatorIsBefore = false;

			// Walks the items once, hiding a separator when the next available item is also a
			// separator, and reshowing a hidden separator when something other than a separator
			// follows it.
			for (int i = 0; i < toolStrip.Items.Count; i++)
			{
				//is running item a seperator?
				if (toolStrip.Items[i] is ToolStripSeparator && toolStrip.Items[i].Visible)
					//yes -> give information
					bSeperatorIsBefore = true;

				//is there a next visible element?
				if (i < toolStrip.Items.Count)
				{
					ToolStripItem item = GetNextVisibleItem(toolStrip, i);

					//is next visible element a seperator?
					if (item is ToolStripSeparator)
					{
						if (bSeperatorIsBefore)
							//yes - hide it
							toolStrip.Items[i].Visible = false;
					}
					else
					{
						if (item != null)
							//no - if its invisible it doesnt matter
							if (toolStrip.Items[i] is ToolStripSeparator && !toolStrip.Items[i].Visible)
								//no - show it
								toolStrip.Items[i].Visible = true;

						//we are not on a seperator - so next seperator can be shown
						bSeperatorIsBefore = false;
					}
				}
				//running element is the last one
				else if (toolStrip.Items[i] is ToolStripSeparator)
				{
					//is it a seperator? -> hide it
					toolStrip.Items[i].Visible = false;
				}
			}

			//if only one button is displayed as last visibile element and also in the overflow
			//the seperator must be hidden

			//take last visible elment
			ToolStripItem lvi = GetLastVisibleItem(toolStrip);

			//if there is a last item, is a seperator and overflowbutton is hidden, hide the last seperator item
			if (lvi is ToolStripSeparator && !toolStrip.OverflowButton.Visible)
				//no -> hide it
				lvi.Visible = false;
		}
		#endregion
		/// <summary>
		/// Run this method from a timer.
		/// </summary>
		public void Update()
		{
			bool overWriteToolbarVisibility = false;
			if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "HideToolbars"))
			{
				overWriteToolbarVisibility = true;
				_firstToolStrip.Visible = !APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "HideToolbars");
				_secondToolStrip.Visible = !APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "HideToolbars");
			}

			// Nesting counter from EnterLengthyOperation/LeaveLengthyOperation; any level above
			// zero skips the whole refresh. The OEM visibility above is still applied first.
			if (_nLengthyOperationLevel > 0)
			{
				// do not update during lengthy operations
				return;
			}

			// Ticks are 100 ns units, so 2,500,000 ticks is 0.25 s. A negative duration means the
			// clock went backwards, so the stamp is reset and this pass still runs rather than
			// being skipped for good.
			long lDuration = DateTime.Now.Ticks - _nLastUpdateTicks;
			if (lDuration < 0)
			{
				_nLastUpdateTicks = DateTime.Now.Ticks;
			}
			else if (lDuration < 2500000)
			{
				// limit update: at maximum every 1/4 seconds
				return;
			}
			else if (Control.MouseButtons == MouseButtons.Left)
			{
				// do not update during mouse click: this prevents the pressing of buttons (link button)
				return;
			}

			// Remembered so a click on a toolbar can restore this view in OnToolBarMouseActivate,
			// after the click may have moved focus away.
			_activeViewDuringLastUpdate = APEnvironment.Engine.Frame.ActiveView;

			bool bSecondToolbarVisble = false;
			try
			{
				Update(_firstToolStrip);
				bSecondToolbarVisble = Update(_secondToolStrip);
			}
			catch // toolbar functionality should not crash
			{
			}

			//update all seperators for advanced handling
			UpdateSeperatorVisibility();

			// Stamped after the work, so the 1/4 s gap counts from the end of the last refresh,
			// not its start.
			_nLastUpdateTicks = DateTime.Now.Ticks;

			// The OEM "HideToolbars" setting, when present, wins over the legacy rule below for
			// the second toolbar.
			if (!overWriteToolbarVisibility)
			{
				if (Common.LegacyToolBarHandling && !bSecondToolbarVisble)
					_secondToolStrip.Visible = false;
				else
					_secondToolStrip.Visible = true;
			}
		}

		public string GetDescription(ToolbarItemBase item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			ToolbarButton tbb = item.Tag as ToolbarButton;
			if (tbb != null && APEnvironment.Engine.CommandManager is ICommandManager3 mgr)
			{
				return mgr.GetCommandDescription(tbb.CommandGuid);
			}

			ICommand command = tbb != null ? APEnvironment.Engine.CommandManager.GetCommand(tbb.CommandGuid) : null;
			if (command == null)
				return string.Empty;
			return command.Description;
		}

		public string SaveState()
		{
			return "testSaveState";
		}

		public void LoadState(string st)
		{

		}

		/// <summary>
		/// Updates all buttons and other toolstrip items in the specified toolbar.
		/// </summary>
		/// <param name="toolBar">A toolbar.</param>
		private bool Update(ToolStrip toolBar)
		{
			Debug.Assert(toolBar != null);

            bool visible = false;
			toolBar.SuspendLayout();

			foreach (ToolStripItem item in toolBar.Items)
			{
				ToolbarButton tbb = item.Tag as ToolbarButton;
				ICommand command = tbb != null ? APEnvironment.Engine.CommandManager.GetCommand(tbb.CommandGuid) : null;
				if (command != null)
				{
					//take information before, so no command is called twice (performance)
					bool bIsVisible = Common.SafeIsVisible(tbb.CommandGuid, command, false);
					//set visible of item
					if (bIsVisible)
					{
						//only set visible if item is invisible
						if (!item.Visible)
							item.Visible = true;
						visible = true;
					}
					else if (item.Visible)
						item.Visible = false;

					bool bIsEnabled = Common.SafeEnabled(tbb.CommandGuid, command);
					// Properties are only written when they differ, so an unchanged item does not
					// trigger a layout or repaint on every timer tick.
					if (item.Enabled && !bIsEnabled)
						item.Enabled = false;
					else if (!item.Enabled & bIsEnabled)
						item.Enabled = true;

					if (bIsVisible && command is IToggleCommand)
					{
						ToolStripButton btn = item as ToolStripButton;
						if (btn != null)
						{
							bool bIsChecked = Common.SafeChecked(tbb.CommandGuid, command);
							if (btn.Checked && !bIsChecked)
								btn.Checked = false;
							else if (!btn.Checked & bIsChecked)
								btn.Checked = true;
						}
					}

					// if tool bar button (ToolStripItem) it gets the tooltip text of the command directly
					string toolTipText = Common.SafeGetToolTipText(tbb.CommandGuid, command, _customization.Keyboard);
					if (item.ToolTipText != toolTipText)
						item.ToolTipText = toolTipText;


					// No no images for text commands
					// no not for list command - this make no sense at all in my pov (use the same icons as in menu)
					if (bIsVisible && !(command is ITextCommand))
					{
						// One bitmap per icon, so an unchanged icon leaves the image as it is.
						Icon smallIcon = Common.SafeGetIconFromCmdIconOrCommand(_customization.MenuStructure.CommandIconConfiguration, tbb.CommandGuid, command);
						Image icon = smallIcon != null ? _bitmapCache.CachedFromHicon(smallIcon) : null;
						if (icon != null && icon != item.Image)
							item.Image = icon;
					}

					ToolStripComboBox tscmbo = item as ToolStripComboBox;

					if (tscmbo != null)
					{
						string text = Common.SafeGetCurrentText(tbb.CommandGuid, command);
						// Text is not pushed while any text drop-down is open, so the list the
						// user is browsing is not overwritten; a null text leaves the box as it
						// is.
						if ((text != null) && (tscmbo.ComboBox.Text != text) && (0 == _textCommandCurrentlyDroppedDown))
						{
							try
							{
								// Set while the text is written so that an activation raised by
								// this programmatic change does not run the text command (see
								// ExecuteToolbarButton).
								_duringSetTextCommandText = true;
								// First try without forcing: the list is filled only if empty. If
								// the text still does not stick, the list is resynced and the text
								// set again.
								UpdateComboBox(tscmbo, false);
								tscmbo.ComboBox.Text = text;
								if (tscmbo.ComboBox.Text != text)
								{
									UpdateComboBox(tscmbo, true);
									tscmbo.ComboBox.Text = text;
								}
								tscmbo.Control.Width = CheckComboboxWidth(tscmbo);
							}
							finally
							{
								_duringSetTextCommandText = false;
							}
						}
					}

				}
			}

			toolBar.ResumeLayout();

			// Legacy mode reports whether any command item is visible so the caller may hide the
			// second toolbar; otherwise labels are normalized and the toolbar always counts as
			// visible.
			if (Common.LegacyToolBarHandling)
				return visible;

			NormalizeLabels(toolBar);
			return true;
		}

		/// <summary>
		/// Calculate the width of the given combobox based on the maximumwidth of it's items.
		/// </summary>
		/// <param name="item">The combobox</param>
		/// <returns>A width.</returns>
		private int CheckComboboxWidth(ToolStripComboBox item)
		{
			int maxWidth = 0;
			foreach (object i in item.Items)
			{
				// Every item is cast to string, so only string items may be added to these combo
				// boxes. Width is the widest text plus a scroll bar width; an empty list gives 0.
				int width = TextRenderer.MeasureText((string)i, item.Font).Width + SystemInformation.VerticalScrollBarWidth;
				if (width > maxWidth)
				{
					maxWidth = width;
				}
			}

			return maxWidth;
		}

		/// <summary>
		/// Show labels only if they contain visible items. Ugly really ugly.
		/// Someone could write much better code but definitely not me ...
		/// </summary>
		/// <param name="toolBar">The toolbar</param>
		private void NormalizeLabels(ToolStrip toolBar)
		{
			// One slot per item: 0 not a label, 1 label with no visible item before the next
			// label, 2 label with one. Example: items [L1, a(hidden), L2, b] give states [1, 0, 2,
			// 0].
			int[] itemState = new int[toolBar.Items.Count];
			// use egyptian notation
			// 0 = do nothing because this item is NOT a label
			// 1 = label without visible neigbours
			// 2 = label with visible neigbours
			int labelsWithVisibleNeighbours = 0; // a counter variable

			// determine the state of every label witch can be 1 or 2 (see above)
			for (int i = 0; i < toolBar.Items.Count; i++)
			{
				if (toolBar.Items[i] is ToolStripLabel)
				{
					bool bHasVisibleNeighbour = false;
					// Scans forward to the next label; separators do not count as visible
					// neighbours.
					for (int j = i + 1; j < toolBar.Items.Count; j++)
					{
						ToolStripItem next = toolBar.Items[j];

						if (next is ToolStripLabel)
						{
							break;
						}
						if (!(next is ToolStripSeparator) && next.Visible)
						{
							bHasVisibleNeighbour = true;
							break;
						}
					}
					if (bHasVisibleNeighbour)
					{
						labelsWithVisibleNeighbours++;
						itemState[i] = 2;
					}
					else
					{
						itemState[i] = 1;
					}
				}
			}

			// based on the state of every label we hide or show them
			for (int i = 0; i < toolBar.Items.Count; i++)
			{
				switch (itemState[i])
				{
					case 1: // only hide them
						if (toolBar.Items[i].Visible == false)
							continue;
						toolBar.Items[i].Visible = false;
						break;
					case 2: // show or hide depending on the labelsWithVisibleNeighbours counter
						// A label with visible items is shown only when at least two such labels
						// exist; a single group keeps its label hidden.
						if (labelsWithVisibleNeighbours > 1)
						{
							if (toolBar.Items[i].Visible == false)
							{
								toolBar.Items[i].Visible = true;
							}
						}
						else
						{
							if (toolBar.Items[i].Visible == true)
							{
								toolBar.Items[i].Visible = false;
							}
						}
						break;
					case 0: // do nothing
						continue;
				}
			}
		}

		#region Toolbar popup and activate handler
		/// <summary>
		/// Executes on a toorbutton click
		/// </summary>
		private void OnActivate(object sender, EventArgs e)
		{
			try
			{
				ToolStripItem item = sender as ToolStripItem;
				ToolbarButton tbb = item?.Tag as ToolbarButton;
				ToolStripDropDownItem ddmenItem = item as ToolStripDropDownItem;
				// A click on the button face of a drop-down runs the default subcommand; a
				// negative default index means only the drop-down opens.
				if (ddmenItem != null)
				{
					// ddmenItem is drop - down item - this click responses to the default index of list command
					IListCommand cmd = tbb != null ? APEnvironment.Engine.CommandManager.GetCommand(tbb.CommandGuid) as IListCommand : null;
					int nDefaultIndex = cmd != null ? Common.SafeGetDefaultIndex(tbb.CommandGuid, cmd) : -1;
					if (nDefaultIndex >= 0)
						ExecuteToolbarSubcommand(ddmenItem, nDefaultIndex);
					// else clicked on the drop-down
					return;
				}

				string stText = null;
				ToolStripComboBox comboBox = item as ToolStripComboBox;
				if (comboBox != null)
				{
					// item is used by a textcommand and therefor is of the type ToolStripComboBox
					// so that the parameter for the text command can be determined

					// The problem here is, that Text is not up to date
					// if item is combobox and text is wanted for command execution,
					// set text field in combobox manually

					// if it is a combobox sync items
					UpdateComboBox(comboBox, true);
					stText = item.Text;
				}
				// On standard buttons it is executed - if its a button
				if (tbb != null)
					ExecuteToolbarButton(tbb, -1, stText);
				else
				{
					// else if it is no standard button maybe it is a dropdown item containing a list
					// than the clicked sub command is executed
					ToolbarSubcommand tsub = item?.Tag as ToolbarSubcommand;
					if (tsub != null)
						ExecuteToolbarSubcommand(tsub.Parent, tsub.Index);
				}
			}
			catch (Exception ex)
			{
				// Any exception from running the command goes to the message service instead of
				// escaping the click handler.
				APEnvironment.MessageService.Error(ex.Message, "ActivateError", ex); // error  
			}
		}

		/// <summary>
		/// Fills the ComboBox with its items. - used to fill toolbutton comboboxes  on drop down. 
		/// </summary>
		private void OnBeforePopupTextCommand(object sender, EventArgs e)
		{
			Control c = sender as Control;
			if (c != null)
			{
				ToolStripComboBox cb = c.Tag as ToolStripComboBox;
				UpdateComboBox(cb, true);
				// Counts open text drop-downs; while above zero, Update does not rewrite combo
				// texts. OnAfterPopupTextCommand lowers it again and clamps it at 0 if the events
				// get out of step.
				_textCommandCurrentlyDroppedDown++;
				c.Width = CheckComboboxWidth(cb);
			}
		}

		private void UpdateComboBox(ToolStripComboBox comboBox, bool force)
		{
			if (comboBox == null)
				return;

			// Without force, an already filled list is kept; forced calls compare item by item and
			// rebuild only on a difference in count or order.
			if (comboBox.Items.Count != 0 && !force)
				return;

			LList<string> existingItems = new LList<string>();
			foreach (string item in comboBox.Items)
				existingItems.Add(item);

			ToolbarButton tbb = comboBox.Tag as ToolbarButton;
			string[] items;
			// ICommandManager3 is asked first; otherwise the ListItems of the text command are
			// used. A null list leaves the box unchanged.
			if (tbb != null && APEnvironment.Engine.CommandManager is ICommandManager3 mgr)
				items = mgr.GetTextCommandListItems(tbb.CommandGuid);
			else if (tbb != null)
				items = (APEnvironment.Engine.CommandManager.GetCommand(tbb.CommandGuid) as ITextCommand)?.ListItems;
			else
				items = null;
			if (items == null)
				return;

			bool sync = sync = false;
			if (existingItems.Count != items.Length)
				sync = true;
			else
				for (int i = 0; i < existingItems.Count; i++)
					if (existingItems[i] != items[i])
					{
						sync = true;
						break;
					}
			if (!sync)
				return;

			// if it is necessary combobox are synced here
			comboBox.Items.Clear();
			foreach (string item in items)
				comboBox.Items.Add(item);
		}

		/// <summary>
		/// Decreases the TextCommandCurrentlyDroppedDown counter.
		/// </summary>
		private void OnAfterPopupTextCommand(object sender, EventArgs e)
		{
			// Something has happended.
			// to restore a real value after desync
			_textCommandCurrentlyDroppedDown--;

			if (_textCommandCurrentlyDroppedDown < 0)
				_textCommandCurrentlyDroppedDown = 0;

			Control c = sender as Control;
			if (c != null && c.Tag is ToolStripComboBox)
			{
				ToolStripComboBox cb = c.Tag as ToolStripComboBox;
				// Remembered so mouse moves elsewhere on the toolbar can move focus off this box
				// (OnToolBarMouseMove); cleared on mouse leave.
				_lastFocusedTSC = cb;
				_lastFocusedTSC.Control.Width = CheckComboboxWidth(_lastFocusedTSC);
			}

		}

		/// <summary>
		/// Fills the subitems into the the ToolBarButton if drop-down is pushed/ opened.
		/// </summary>
		private void OnBeforePopupListCommand(object sender, EventArgs e)
		{
			try
			{
				ToolStripDropDownItem ddm_item = sender as ToolStripDropDownItem;
				if (ddm_item == null)
					return;

				// Cleared before the checks, so a button whose command is gone shows an empty list
				// rather than stale entries.
				ddm_item.DropDownItems.Clear();

				//get toolbar button from ddm item
				ToolbarButton tbb = ddm_item.Tag as ToolbarButton;
				if (tbb == null)
					return;

				//get list comand from APEnvironment
				IListCommand command = APEnvironment.Engine.CommandManager.GetCommand(tbb.CommandGuid) as IListCommand;
				if (command == null)
					return;

				string[] subcommands;
				if (APEnvironment.Engine.CommandManager is ICommandManager3 mgr)
					subcommands = mgr.GetListCommandSubcommands(tbb.CommandGuid);
				else
					subcommands = command.Subcommands;

				Icon[] icons = BeforePopupList_InitIcons(tbb, command, subcommands);
				BeforePopupList_InitSubcommands(ddm_item, subcommands, icons);
			}
			catch
			{
			}
		}

		private static Icon[] BeforePopupList_InitIcons(ToolbarButton tbb, IListCommand command, string[] subcommands)
		{
			Icon[] icons;
			if (command is IListCommand3 cmd)
			{
				if (APEnvironment.Engine.CommandManager is ICommandManager8 mgr)
					icons = mgr.GetListCommandSubcommandIcons(tbb.CommandGuid);
				else
					icons = cmd.SubcommandIcons;
				// A null icon array or one of another length is replaced by an all-null array of
				// matching length, so icons[i] below is always in range.
				if (icons == null || icons.Length != subcommands.Length)
					icons = new Icon[subcommands.Length];
			}
			else
				icons = new Icon[subcommands.Length];

			return icons;
		}

		private void BeforePopupList_InitSubcommands(ToolStripDropDownItem item, string[] subcommands, Icon[] icons)
		{
			for (int i = 0; i < subcommands.Length; i++)
			{
				// A "-" entry becomes a separator; its index still counts, so subcommand indexes
				// stay the positions in the original array.
				if (subcommands[i] == "-")
				{
					item.DropDownItems.Add(new ToolStripSeparator());
				}
				else
				{
					ToolStripItem menItem = new ToolStripButton(subcommands[i]); // with new localizable names - maybe we can reuse
					menItem.Click += _activateHandler;
					// Each entry keeps its index into subcommands, and OnActivate passes it to the
					// list command.
					menItem.Tag = new ToolbarSubcommand(item, i);
					menItem.Image = icons[i]?.ToBitmap();
					item.DropDownItems.Add(menItem);
				}
			}

			// A hidden extra entry keeps the drop-down non-empty so the button stays active and
			// OnBeforePopupListCommand runs again on the next open.
			if (subcommands.Length > 0)
			{
				// Hack, damit der Drop-Down Button aktiviert wird. Damit wird dann auch die Methode OnBeforePopupListCommand aufgerufen
				item.DropDownItems.Add("dummy").Visible = false;
			}
		}

		/// <summary>
		/// Gets the last visible item of the tool strip.
		/// </summary>
		private ToolStripItem GetLastVisibleItem(ToolStrip toolStrip, int startIndex = 0)
		{
			// start at the end of toolstrip
			if (startIndex == 0) startIndex = toolStrip.Items.Count - 1;

			//loop through all items
			for (int i = startIndex; i >= 0; i--)
				//is item visible? -> return it
				if (toolStrip.Items[i].Visible)
					return toolStrip.Items[i];

			//is there no visible toolstrip items -> exit
			return null;
		}

		/// <summary>
		/// Gets the next visible item of the tool strip.
		/// </summary>
		private ToolStripItem GetNextVisibleItem(ToolStrip toolStrip, int startIndex)
		{
			//start at the given index
			for (int i = startIndex; i < toolStrip.Items.Count; i++)
				//is there a next item in the toolstrip
				if (i + 1 < toolStrip.Items.Count)
				{
					//is next item a label -> there is no next visible item
					if (toolStrip.Items[i + 1] is ToolStripLabel)
						return null;

					//is next item available?
					if (toolStrip.Items[i + 1].Available)
						return toolStrip.Items[i + 1];
				}

			return null;
		}
		#endregion

		#region Toolbar mouse handler

		/// <summary>
		/// Restores the last active view and closes other Windows which showes related informations 
		/// to open elements e.g. context menus
		/// </summary>
		private void OnToolBarMouseActivate(object sender, EventArgs e)
		{
			// Restores the view active at the last refresh, since the toolbar click may have taken
			// the focus from it.
			APEnvironment.Engine.Frame.ActiveView = _activeViewDuringLastUpdate;
		}

		/// <summary>
		/// Updates command which the mouse hovers currently
		/// </summary>
		private void OnToolBarMouseMove(object sender, MouseEventArgs e)
		{
			//clear stored command informations
			_selectedCommand = null;
			_selectedCustomizedCommand = null;

			//take sender item
			ToolStripItem item = sender as ToolStripItem;
			//is item toolbarbutton? -> store its comand
			ToolbarButton tbb = item?.Tag as ToolbarButton;
			if (tbb != null)
			{
				_selectedCommand = APEnvironment.Engine.CommandManager.GetCommand(tbb.CommandGuid);
				_selectedCustomizedCommand = null;
				if (APEnvironment.Engine.CommandManager is ICommandManager9 mgr)
					_selectedCustomizedCommand = mgr.GetCustomizedCommand(tbb.CommandGuid);
				if (_lastFocusedTSC == null)
					return;

				//take sender we have following cases
				//		, leaving a combobox - sender is not a combobox and focused is lastFocused	-> focus the some item
				//		, hovering the same combobox again - sender is combobox and lastFocused		-> do nothing
				//		, leaving a combobox in a combobox - sender is combobox and lastFocused		-> focus the same item

				ToolStripComboBox sender_as_TSC = sender as ToolStripComboBox;

				//sender is not a combobox and focused is lastFocused -> focus the same item
				if (sender_as_TSC == null && _lastFocusedTSC.Focused)
				{
					// Leaving the remembered combo box for another item moves focus to its
					// toolbar, so typed keys stop going into the box.
					_lastFocusedTSC.GetCurrentParent()?.Focus();
					return;
				}

				//sender is combobox -> focus the same item
				if (sender_as_TSC != null && _lastFocusedTSC != sender_as_TSC && _lastFocusedTSC.Focused)
					_lastFocusedTSC.GetCurrentParent()?.Focus();
			}
		}

		/// <summary>
		/// Updates all values if mouse leaves toolbar
		/// </summary>
		private void OnToolBarMouseLeave(object sender, EventArgs e)
		{
			//clear stored command informations
			_selectedCommand = null;
			_selectedCustomizedCommand = null;

			ToolStripComboBox comboBox = sender as ToolStripComboBox;
			if (comboBox == null)
				return;
			comboBox.GetCurrentParent()?.Focus();
			_lastFocusedTSC = null;
		}

		#endregion

		#region Toolbar Object Handling

		/// <summary>
		/// Executes the specified toolbar command.
		/// </summary>
		/// <param name="tbb">The toolbar button to execute.</param>
		private void ExecuteToolbarButton(ToolbarButton tbb, int nIndex, string stText)
		{
			Debug.Assert(tbb != null);

			ICommand command = APEnvironment.Engine.CommandManager.GetCommand(tbb.CommandGuid);
			// Enabled is checked again at execution, since the state may have changed since the
			// last refresh (up to 1/4 s old).
			if (command != null && Common.SafeEnabled(tbb.CommandGuid, command))
			{
				// the new implementation using the ICommandManager2
				ICommandManager2 cmdMgr = APEnvironment.Engine.CommandManager as ICommandManager2;
				if (cmdMgr != null)
				{
					if (command is IStandardCommand)
					{
						cmdMgr.ExecuteStandardCommand(tbb.CommandGuid, false);
						return;
					}
					if (command is IToggleCommand)
					{
						cmdMgr.ExecuteToggleCommand(tbb.CommandGuid, false);
						return;
					}
					if (command is IListCommand)
					{
						cmdMgr.ExecuteListCommand(tbb.CommandGuid, nIndex, false);
						return;
					}
					// Text commands are not run while Update writes the combo box text; in that
					// case nothing is executed at all.
					if (command is ITextCommand && !_duringSetTextCommandText)
					{
						cmdMgr.ExecuteTextCommand(tbb.CommandGuid, stText, false);
						return;
					}
				}
				else
				{
					// Collect batch arguments
					string[] batchArguments = null;

					IStandardCommand standardCommand = command as IStandardCommand;
					if (standardCommand != null)
					{
						batchArguments = standardCommand.CreateBatchArguments();
					}
					else
					{
						IListCommand listCommand = command as IListCommand;
						if (listCommand != null)
						{
							batchArguments = listCommand.CreateBatchArguments(nIndex);
						}
						else
						{
							IToggleCommand toggleCommand = command as IToggleCommand;
							if (toggleCommand != null)
							{
								batchArguments = toggleCommand.CreateBatchArguments();
							}
							else
							{
								ITextCommand textCommand = command as ITextCommand;
								if (textCommand != null && !_duringSetTextCommandText)
								{
									batchArguments = textCommand.CreateBatchArguments(stText);
								}
							}
						}
					}

					if (batchArguments != null)
					{
						try
						{
							// The wait cursor is reset in finally, so a failing batch still
							// restores the default cursor.
							if (APEnvironment.FrameForm != null)
								APEnvironment.FrameForm.Cursor = Cursors.WaitCursor;
							// Execute batch
							command.ExecuteBatch(batchArguments);
						}
						finally
						{
							if (APEnvironment.FrameForm != null)
								APEnvironment.FrameForm.Cursor = Cursors.Default;
						}
					}
                }
			}
		}

		/// <summary>
		/// Executes the specified index of the specified toolbar drop down button.
		/// </summary>
		/// <param name="ddmi">The drop down menu item to execute.</param>
		/// <param name="nIndex">The index to execute.</param>
		private void ExecuteToolbarSubcommand(ToolStripDropDownItem ddmi, int nIndex)
		{
			Debug.Assert(ddmi != null);

			ToolbarButton tbb = ddmi.Tag as ToolbarButton;
			if (tbb != null)
				ExecuteToolbarButton(tbb, nIndex, null);
		}
		#endregion

		#region Lengthy operations
		/// <summary>
		/// Enters into a lengthy operation. Toolbar cannot be updated while performing a lengthy operation.
		/// </summary>
		public void EnterLengthyOperation()
		{
			_nLengthyOperationLevel++;
		}

		/// <summary>
		/// Leaves a lengthy operation. 
		/// </summary>
		public void LeaveLengthyOperation()
		{
			// Clamped at 0, so an extra Leave cannot make later Enter calls fail to pause updates.
			_nLengthyOperationLevel = Math.Max(_nLengthyOperationLevel - 1, 0);
		}
		#endregion

		internal void EnterTextCommand(Guid commandGuid)
		{
			// The first toolbar takes precedence; the second is searched only when no matching
			// combo box is found there.
			if (FocusComboBox(_firstToolStrip, commandGuid))
				return;

			FocusComboBox(_secondToolStrip, commandGuid);
		}

		private bool FocusComboBox(ToolStrip toolStrip, Guid commandGuid)
		{
			foreach (ToolStripItem item in toolStrip.Items)
			{
				ToolbarButton tbb = item.Tag as ToolbarButton;
				if ((tbb != null) && (tbb.CommandGuid == commandGuid))
				{
					ToolStripComboBox tscmbo = item as ToolStripComboBox;
					if (tscmbo != null)
					{
						tscmbo.ComboBox.Focus();
						return true;
					}
				}
			}

			return false;

		}
	}

	#endregion

}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// <see cref="IMenuItemVisitor"/> implementation which builds a context menu from the frame
	/// menu structure. The top-level popups are flattened into one list, separated by separators;
	/// deeper popups stay submenus. The default command is shown in bold, commands rejected by
	/// the filter are left out, and additional commands that the structure does not contain are
	/// appended at the end. Visibility is settled afterwards by the menu handler.
	/// </summary>
	class ContextMenuBuilder : IMenuItemVisitor
	{
		private readonly ToolStripItemCollection _topLevelItems;
		private readonly EventHandler _activateHandler;
		private readonly EventHandler _selectHandler;
		private readonly Guid _defaultCommandGuid;
		private readonly Guid[] _additionalCommandGuids;
		private readonly ContextMenuFilterCallback _filterCallback;
		private readonly CommandIconConfiguration _commandIconConfiguration;
		private readonly LStack<ToolStripItemCollection> _menuCommands = new LStack<ToolStripItemCollection>();
		private readonly HashSet<Guid> _placedCommandGuids = new HashSet<Guid>();

		/// <summary>
		/// Creates a new ContextMenuBuilder. <paramref name="additionalCommandGuids"/>,
		/// <paramref name="filterCallback"/> and <paramref name="commandIconConfiguration"/> may be
		/// null.
		/// </summary>
		public ContextMenuBuilder(ToolStripItemCollection topLevelItems, EventHandler activateHandler, EventHandler selectHandler,
			Guid defaultCommandGuid, Guid[] additionalCommandGuids, ContextMenuFilterCallback filterCallback, CommandIconConfiguration commandIconConfiguration)
		{
			if (topLevelItems == null)
				throw new ArgumentNullException("topLevelItems");

			if (activateHandler == null)
				throw new ArgumentNullException("activateHandler");

			if (selectHandler == null)
				throw new ArgumentNullException("selectHandler");

			_topLevelItems = topLevelItems;
			_activateHandler = activateHandler;
			_selectHandler = selectHandler;
			_defaultCommandGuid = defaultCommandGuid;
			_additionalCommandGuids = additionalCommandGuids ?? new Guid[0];
			_filterCallback = filterCallback;
			_commandIconConfiguration = commandIconConfiguration;
		}

		/// <summary>
		/// Fills the context menu: the children of every top-level popup, one group per popup,
		/// then the additional commands not met in the structure.
		/// </summary>
		public void Visit(MenuStructure item)
		{
			try
			{
				_menuCommands.Push(_topLevelItems);
				foreach (MenuItem mi in item.Items)
				{
					PopupMenuItem popup = mi as PopupMenuItem;
					if (popup != null)
					{
						AddSeparator();
						foreach (MenuItem child in popup.Items) child.Accept(this);
					}
					else
						mi.Accept(this);
				}

				bool bFirst = true;
				foreach (Guid guid in _additionalCommandGuids)
				{
					if (_placedCommandGuids.Contains(guid) || !IsAccepted(guid))
						continue;
					ICommand cmd = APEnvironment.Engine.CommandManager.GetCommand(guid);
					if (cmd == null)
						continue;
					if (bFirst)
						AddSeparator();
					bFirst = false;
					AddCommand(new CommandMenuItem(guid), cmd);
				}
			}
			finally
			{
				_menuCommands.Pop();
			}
		}

		/// <summary>
		/// Adds <paramref name="item"/> as a submenu and recurses on child elements.
		/// </summary>
		public void Visit(PopupMenuItem item)
		{
			CustomToolStripMenuItem menu = new CustomToolStripMenuItem(item.GetLocalizedText());
			menu.Tag = item;
			_menuCommands.Peek().Add(menu);

			try
			{
				_menuCommands.Push(menu.DropDownItems);
				foreach (MenuItem i in item.Items) i.Accept(this);
			}
			finally
			{
				_menuCommands.Pop();
			}
		}

		/// <summary>
		/// Adds <paramref name="item"/> unless the filter rejects its command.
		/// </summary>
		public void Visit(CommandMenuItem item)
		{
			if (!IsAccepted(item.CommandGuid))
				return;

			ICommand cmd = APEnvironment.Engine.CommandManager.GetCommand(item.CommandGuid);
			if (cmd != null)
				AddCommand(item, cmd);
		}

		/// <summary>
		/// void
		/// </summary>
		public void Visit(SlotMenuItem item)
		{
			// nothing to do, fx-owned menus have no meaning
		}

		/// <summary>
		/// Adds a separator; the menu handler hides doubled, leading and trailing ones.
		/// </summary>
		public void Visit(SeparatorMenuItem item)
		{
			AddSeparator();
		}

		private bool IsAccepted(Guid commandGuid)
		{
			return _filterCallback == null || _filterCallback(commandGuid);
		}

		private void AddSeparator()
		{
			ToolStripItemCollection items = _menuCommands.Peek();
			if (items.Count > 0 && !(items[items.Count - 1] is ToolStripSeparator))
				items.Add(new ToolStripSeparator());
		}

		private void AddCommand(CommandMenuItem item, ICommand cmd)
		{
			CustomToolStripMenuItem menu = new CustomToolStripMenuItem(Common.SafeGetName(item.CommandGuid, cmd));
			menu.Tag = item;
			menu.Enabled = Common.SafeEnabled(item.CommandGuid, cmd);

			if (_commandIconConfiguration != null)
			{
				Icon icon = Common.SafeGetIconFromCmdIconOrCommand(_commandIconConfiguration, item.CommandGuid, cmd);
				if (icon != null)
					menu.Image = icon.ToBitmap();
			}

			if (item.CommandGuid == _defaultCommandGuid)
				menu.Font = new Font(menu.Font, FontStyle.Bold);

			if (cmd is IToggleCommand)
				menu.Checked = Common.SafeChecked(item.CommandGuid, cmd);

			IListCommand listCommand = cmd as IListCommand;
			if (listCommand != null)
			{
				// The entries of a list command become its submenu; each one runs the command
				// with its index.
				string[] subcommands = listCommand.Subcommands ?? new string[0];
				for (int i = 0; i < subcommands.Length; i++)
				{
					if (subcommands[i] == "-")
						continue;
					ToolStripMenuItem sub = new ToolStripMenuItem(subcommands[i]);
					sub.Click += _activateHandler;
					sub.Tag = new MenuSubcommand(menu, i);
					menu.DropDownItems.Add(sub);
				}
			}
			else
			{
				menu.Click += _activateHandler;
				menu.SelectedChanged += _selectHandler;
			}

			_menuCommands.Peek().Add(menu);
			_placedCommandGuids.Add(item.CommandGuid);
		}
	}
}

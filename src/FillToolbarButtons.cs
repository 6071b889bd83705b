/*
 * Walks a toolbar and adds each item to the dialog's tree in visiting order, through InsertNode
 * with a running index. A button is skipped when its command is not found or when
 * Common.SafeHidden returns true, and a slot is skipped when its category is not found; neither
 * case uses up an index. A lookup error is swallowed for that item alone, and the walk carries on
 * with the next one.
 */
using System;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.Frame
{
	internal class FillToolbarButtons : IToolbarVisitor
	{
		private EditToolbarDialog _dialog;
		/// <summary>
		/// The next insert position starts at 0 and counts only the nodes actually added, so
		/// positions stay contiguous.
		/// </summary>
		private int _nIndex;

		#region Construction

		public FillToolbarButtons(EditToolbarDialog dialog)
		{
			if (dialog == null)
			{
				throw new ArgumentNullException("dialog");
			}

			_dialog = dialog;
		}

		#endregion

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
			foreach (ToolbarItem toolbarItem in item.Items)
			{
				toolbarItem.Accept(this);
			}
		}

		/// <summary>
		/// The display name uses the same manager fallback order as the dialog's new-item handler.
		/// </summary>
		public void Visit(ToolbarButton item)
		{
			try
			{
				ICommand command = APEnvironment.Engine.CommandManager.GetCommand(item.CommandGuid);
				if (command != null)
				{
					if (Common.SafeHidden(item.CommandGuid, command))
					{
						return;
					}

					string stName;
					if (APEnvironment.Engine.CommandManager is ICommandManager5)
					{
						stName = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandContextlessName(item.CommandGuid);
					}
					else if (APEnvironment.Engine.CommandManager is ICommandManager3)
					{
						stName = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandName(item.CommandGuid);
					}
					else
					{
						stName = command.Name;
					}

					_dialog.InsertNode(_nIndex++, item, stName, command.SmallIcon, false);
				}
			}
			catch
			{
				// Do nothing
			}
		}

		/// <summary>
		/// Separators need no lookup and are always added.
		/// </summary>
		public void Visit(ToolbarSeparator item)
		{
			_dialog.InsertNode(_nIndex++, item, "--------------------", null, false);
		}

		public void Visit(ToolbarSlot item)
		{
			try
			{
				ICommandCategory category = APEnvironment.Engine.CommandManager.GetCategory(item.CategoryGuid);
				if (category != null)
				{
					_dialog.InsertNode(_nIndex++, item, string.Format("<{0}>", category.Text), null, false);
				}
			}
			catch
			{
				// Do nothing
			}
		}

		#endregion
	}
}

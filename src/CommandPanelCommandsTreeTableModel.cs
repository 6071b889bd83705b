/*
 * Lists the commands of one command category as flat, icon-and-label rows in a tree table. Refill
 * clears the rows, asks the command manager for the category's commands, keeps those that the
 * optional filter accepts and for which Common.SafeHidden returns false, sorts them by displayed
 * name, and adds each one as a root node. Each node looks up its name and icon on demand through
 * the command manager, using the richer manager interfaces when they are available. Nodes have no
 * children, no parent and cannot be edited.
 */
using System;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.NavigatorControl;
using PELTELOR.ElreVia.Core.Objects;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Tree table model listing the commands of a command category.
	/// </summary>
	internal class CommandPanelCommandsTreeTableModel : AbstractTreeTableModel
	{

		/// <summary>
		/// Filter deciding which commands are shown
		/// </summary>
		CommandFilterHandler _filter;

		/// <summary>
		/// Initialize a new instance of the <see cref="CommandPanelCommandsTreeTableModel"/> class.
		/// </summary>
		internal CommandPanelCommandsTreeTableModel(CommandFilterHandler filter)
		{
			_filter = filter;
			// The model has a single column; GetValue on a node returns the same icon-label cell
			// whatever column index is passed.
			UnderlyingModel.AddColumn(string.Empty, HorizontalAlignment.Left, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
		}

		/// <summary>Fill the model according to the given row.</summary>
		internal void Refill(CommandPanelCommandCategoryTreeTableNode categoryNode)
		{
			// Clearing first makes each call replace the previous rows, and a null category leaves
			// the model empty.
			UnderlyingModel.ClearRootNodes();
	
			LList<CommandPanelCommandTreeTableNode> list = new LList<CommandPanelCommandTreeTableNode>();
			if (categoryNode != null)
			{
				foreach (ICommand command in APEnvironment.Engine.CommandManager.GetCommands(categoryNode.CommandCategoryGuid))
				{
					// An exception while filtering or reading the type guid skips only that
					// command; the remaining commands are still listed.
					try
					{
						// A null filter accepts every command.
						if (_filter == null || _filter(command))
						{
							Guid commandGuid = PELTELOR.ElreVia.Core.Components.TypeGuidAttribute.FromObject(command).Guid;
							if (!Common.SafeHidden(commandGuid, command))
							{
								CommandPanelCommandTreeTableNode node = new CommandPanelCommandTreeTableNode(commandGuid, command);
								list.Add(node);
							}
						}
					}
					catch
					{
						// Interfaces not supported
					}
				}
			}

			//Sort
			list.Sort(delegate(CommandPanelCommandTreeTableNode node1, CommandPanelCommandTreeTableNode node2)
			{
				// Rows are ordered by a case-sensitive string.Compare of the names after
				// MenuStructure.Unampersandify.
				string name1 = MenuStructure.Unampersandify(node1.GetText());
				string name2 = MenuStructure.Unampersandify(node2.GetText());
				return string.Compare(name1, name2, /*ignoreCase*/ false);
			});

			foreach (CommandPanelCommandTreeTableNode node in list)
			{
				UnderlyingModel.AddRootNode(node);
			}
		}
	}

	/// <summary>
	/// Leaf row for one command, keyed by the command's type guid.
	/// </summary>
	internal class CommandPanelCommandTreeTableNode : ITreeTableNode
	{
		Guid _commandGuid;
		ICommand _command;

		internal CommandPanelCommandTreeTableNode(Guid commandGuid, ICommand command)
		{
			if (command is null)
				throw new ArgumentNullException("command");

			_commandGuid = commandGuid;
			_command = command;
		}

		internal string GetText()
		{
			string name;
			// The name comes from ICommandManager5's contextless name if supported, otherwise from
			// ICommandManager3's name by guid, and finally from the command's own Name property.
			if (APEnvironment.Engine.CommandManager is ICommandManager5)
				name = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandContextlessName(_commandGuid);
			else if (APEnvironment.Engine.CommandManager is ICommandManager3)
				name = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandName(_commandGuid);
			else
				name = _command.Name;
			return MenuStructure.Unampersandify(name);
		}

		internal System.Drawing.Image GetImage()
		{
			System.Drawing.Icon smallIcon;
			// The icon comes from ICommandManager3 if supported, otherwise from the command
			// itself; a null icon is replaced by the embedded NoIcon resource before the bitmap is
			// built.
			if (APEnvironment.Engine.CommandManager is ICommandManager3)
				smallIcon = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandSmallIcon(_commandGuid);
			else
				smallIcon = _command.SmallIcon;
			if (smallIcon == null)
				smallIcon = APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.Frame.Resources.NoIcon.ico");
			return System.Drawing.Bitmap.FromHicon(smallIcon.Handle);
		}

		/// <summary>Returns the command guid of the represented command</summary>
		internal Guid CommandGuid
		{
			get
			{
				return _commandGuid;
			}
		}

		#region ITreeTableNode Members

		/// <summary>
		/// Nodes are leaves, so GetChild and SwapChildren throw ArgumentOutOfRangeException for any
		/// index and GetIndex returns -1.
		/// </summary>
		public int ChildCount
		{
			get { return 0; }
		}

		public ITreeTableNode GetChild(int nIndex) 
		{
			throw new ArgumentOutOfRangeException("nIndex");
		}

		public int GetIndex(ITreeTableNode node)
		{
			return -1;
		}

		public object GetValue(int nColumnIndex)
		{
			return new IconLabelTreeTableViewCellData(GetImage(), GetText());
		}

		public bool HasChildren
		{
			get { return false; }
		}

		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}

		public ITreeTableNode Parent
		{
			get { return null; }
		}

		/// <summary>
		/// Throws because the rows are read-only, matching IsEditable returning false.
		/// </summary>
		public void SetValue(int nColumnIndex, object value)
		{
			throw new InvalidOperationException("This node is read-only.");
		}

		public void SwapChildren(int nIndex1, int nIndex2)
		{
			throw new ArgumentOutOfRangeException("nIndex1");
		}

		#endregion
	}
}

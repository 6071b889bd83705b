using System;
using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;

using PELTELOR.ElreVia.Core.Commands;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using System.Globalization;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	///Implementation of IToolbarConfiguration.
	/// </summary>
	[TypeGuid("{E803A5A5-FFEF-4481-8A8C-18A2415E300C}")]
#pragma warning disable 618
	[StorageVersion("3.3.0.0")]
#pragma warning restore 618
	public class ToolbarStructure : GenericObject2, IToolbarAcceptor, IToolbarConfiguration
	{
		#region ToolbarStructure specific members

		#region Public members

		/// <summary>
		/// Toolbar collection access
		/// </summary>
		/// <value>the toolbar collection</value>
		public ToolbarCollection Toolbars
		{
			get { return _toolbars; }
		}

		/// <summary>
		/// Searches for all registered but not yet configured commands.
		/// </summary>
		/// <returns>a list of command guids (may be empty)</returns>
		public Guid[] CollectUnconfiguredCommands()
		{
			// Guids of registered commands that are neither excluded nor already shown as a button
			// anywhere; order follows the sorted guid list, and an empty array means nothing is
			// left to place.
			GuidCollection registeredCommands = new GuidCollection();

			foreach (ICommand command in APEnvironment.Engine.CommandManager.Commands)
			{
				try
				{
					// A command whose type guid cannot be read is skipped, so one faulty command
					// does not stop the collection.
					registeredCommands.Add(TypeGuidAttribute.FromObject(command).Guid);
				}
				catch
				{
				}
			}
			// Sorting is required before the BinarySearch calls below; on an unsorted list they
			// could miss entries and leave excluded or placed commands in the result.
			registeredCommands.Sort();

			foreach (Guid guidExcluded in _excludedCommands)
			{
				// If the list holds a guid twice, only one copy is removed here, so a command
				// registered twice can still come back once.
				int index = registeredCommands.BinarySearch(guidExcluded);
				if (index >= 0)
				{
					registeredCommands.RemoveAt(index);
				}
			}
			
			// Commands that already have a button are dropped so that auto placement never adds a
			// second button for them.
			ToolbarButtonCollector visitor = new ToolbarButtonCollector();
			Accept(visitor);
			foreach (ToolbarButton toolbarButton in visitor.Items)
			{
				int index = registeredCommands.BinarySearch(toolbarButton.CommandGuid);
				if (index >= 0)
				{
					registeredCommands.RemoveAt(index);
				}
			}
			// The remaining guids are copied into a plain array, so the result is not affected by
			// later changes to the collection.
			Guid[] commands = new Guid[registeredCommands.Count];
			int i = 0;
			foreach (Guid guid in registeredCommands)
			{
				commands[i++] = guid;
			}
			return commands;
		}

		/// <summary>
		/// Places the given command at all placeholders of its category or,
		/// if there is none, into a toolbar named after the category.
		/// </summary>
		/// <param name="commandGuid">a command guid for a newly registered command</param>
		/// <returns>true if the command was placed, false otherwise</returns>
		public bool AutoPlaceCommand(Guid commandGuid)
		{
			try
			{
				// An unknown command guid gives false and leaves the structure unchanged.
				ICommand command = APEnvironment.Engine.CommandManager.GetCommand(commandGuid);
				if (command == null)
				{
					return false;
				}
				Guid guidCommandCategory;
				// The category reported by the command manager wins over the command's own
				// Category property when that interface is available; the slot visitor uses the
				// same rule, so both must stay in step.
				if (APEnvironment.Engine.CommandManager is ICommandManager3 commandManager3)
				{
					guidCommandCategory = commandManager3.GetCommandCategory(commandGuid);
				}
				else
				{
					guidCommandCategory = command.Category;
				}
				// A null category is allowed; Finish then falls back to the "_NewCommands_"
				// toolbar.
				ICommandCategory commandCategory = APEnvironment.Engine.CommandManager.GetCategory(guidCommandCategory);
				AutoPlaceCommandVisitor visitor = new AutoPlaceCommandVisitor(command, commandCategory);
				// The visitor first inserts the command before every matching placeholder; Finish
				// adds it to a category toolbar only when no placeholder matched.
				Accept(visitor);
				return visitor.Finish();
			}
			catch
			{
				// Any failure while placing the command counts as not placed, and no exception
				// reaches the caller.
				return false;
			}
		}


		/// <summary>
		/// Ensures that the given command is excluded from automatic placement.
		/// </summary>
		/// <param name="commandGuid">a command guid</param>
		public void ExcludeCommand(Guid commandGuid)
		{
			AddToExcluded(commandGuid);
		}
		

		/// <summary>
		/// Creates a new toolbar at the end of the toolbar list
		/// </summary>
		/// <param name="stName">the name of the new toolbar</param>
		/// <returns>the new toolbar</returns>
		public Toolbar NewToolbar(string stName)
		{
			Toolbar toolbar = new Toolbar(stName);
			_toolbars.Add(toolbar);
			return toolbar;
		}


		/// <summary>
		/// Creates a new button above the selection
		/// </summary>
		/// <param name="commandGuid">the command to be placed</param>
		/// <param name="pos1">the parent toolbar</param>
		/// <param name="pos2">the toolbar item before which the new button is created</param>
		/// <returns>the new button</returns>
		public ToolbarButton NewButton(Toolbar pos1, ToolbarItem pos2, Guid commandGuid)
		{
			if (pos1 == null)
			{
				throw new ArgumentNullException("pos1");
			}

			// With no reference item the new entry goes to the front of the toolbar rather than
			// the end.
			int index = (pos2 != null) ? pos1.Items.IndexOf(pos2) : 0;
			if (index < 0)
			{
				throw new ArgumentException("pos2 does not belong to pos1");
			}

			// Placing a command by hand takes it off the excluded list, so it counts as configured
			// again.
			RemoveFromExcluded(commandGuid);

			ToolbarButton toolbarButton = new ToolbarButton(commandGuid);
			pos1.Items.Insert(index, toolbarButton);
			
			return toolbarButton;
		}


		/// <summary>
		/// Creates a new separator above the selection
		/// </summary>
		/// <param name="pos1">the parent toolbar</param>
		/// <param name="pos2">the toolbar item before which the new separator is created</param>
		/// <returns>the new separator</returns>
		public ToolbarSeparator NewSeparator(Toolbar pos1, ToolbarItem pos2)
		{
			if (pos1 == null)
			{
				throw new ArgumentNullException("pos1");
			}

			int index = (pos2 != null) ? pos1.Items.IndexOf(pos2) : 0;
			if (index < 0)
			{
				throw new ArgumentException("pos2 does not belong to pos1");
			}
			
			ToolbarSeparator separator = new ToolbarSeparator();
			pos1.Items.Insert(index, separator);
			
			return separator;
		}


		/// <summary>
		/// Creates a new category placeholder above the selection
		/// </summary>
		/// <param name="categoryGuid">the category guid</param>
		/// <param name="pos1">the parent toolbar</param>
		/// <param name="pos2">the toolbar item before which the new placeholder is created</param>
		/// <returns>the new placeholder</returns>
		public ToolbarSlot NewPlaceholder(Toolbar pos1, ToolbarItem pos2, Guid categoryGuid)
		{
			if (pos1 == null)
			{
				throw new ArgumentNullException("pos1");
			}

			int index = (pos2 != null) ? pos1.Items.IndexOf(pos2) : 0;
			if (index < 0)
			{
				throw new ArgumentException("pos2 does not belong to pos1");
			}

			ToolbarSlot toolbarSlot = new ToolbarSlot(categoryGuid);
			pos1.Items.Insert(index, toolbarSlot);
			
			return toolbarSlot;
		}
		

		/// <summary>
		/// Tests if the given item can be modified or not
		/// </summary>
		/// <param name="position">the item to be tested</param>
		/// <returns>true if the given item can be modified, false otherwise</returns>
		public bool CanModifyItem(ToolbarItem position)
		{
			// Only buttons count as modifiable, although ModifyItem also replaces placeholders.
			return position is ToolbarButton;
		}


		/// <summary>
		/// Modifies the selected command or category
		/// </summary>
		/// <param name="pos1">the parent toolbar</param>
		/// <param name="pos2">the toolbar item at which the modification is done</param>
		/// <param name="commandOrCategoryGuid">the new command or category guid</param>
		/// <returns>the new button or placeholder</returns>
		public ToolbarItem ModifyItem(Toolbar pos1, ToolbarItem pos2, Guid commandOrCategoryGuid)
		{
			if (pos1 == null)
			{
				throw new ArgumentNullException("pos1");
			}
			if (pos2 == null)
			{
				throw new ArgumentNullException("pos2");
			}

			// The item is replaced with a new object instead of being changed in place, so callers
			// must use the returned item and not keep pos2.
			int index = pos1.Items.IndexOf(pos2);
			if (index < 0)
			{
				throw new ArgumentException("pos2 does not belong to pos1");
			}
			
			ToolbarButton toolbarButton = pos2 as ToolbarButton;
			if (toolbarButton != null)
			{
				pos1.Items.RemoveAt(index);

				// The old command is excluded first and the new one included after; when both
				// guids are equal the command ends up not excluded.
				AddToExcluded(toolbarButton.CommandGuid);

				toolbarButton = new ToolbarButton(commandOrCategoryGuid);
				pos1.Items.Insert(index, toolbarButton);

				RemoveFromExcluded(commandOrCategoryGuid);
				
				return toolbarButton;
			}
			else if (pos2 is ToolbarSlot)
			{
				pos1.Items.RemoveAt(index);
				
				ToolbarSlot toolbarSlot = new ToolbarSlot(commandOrCategoryGuid);
				pos1.Items.Insert(index, toolbarSlot);
				
				return toolbarSlot;
			}
			else
			{
				// Separators cannot be modified; null is returned and the toolbar stays as it was.
				return null;
			}
		}


		/// <summary>
		/// Deletes a toolbar
		/// </summary>
		/// <param name="toolbar">the toolbar</param>
		public void Delete(Toolbar toolbar)
		{
			if (toolbar == null)
			{
				throw new ArgumentNullException("toolbar");
			}

			// Items are deleted from the end so that removing one does not move the indexes still
			// to be visited; every deleted button puts its command on the excluded list.
			for (int i = toolbar.Items.Count - 1; i >= 0; i--)
			{
				Delete(toolbar, toolbar.Items[i]);
			}
			_toolbars.Remove(toolbar);
		}


		/// <summary>
		/// Deletes a toolbar item
		/// </summary>
		/// <param name="pos1">the parent toolbar</param>
		/// <param name="pos2">the toolbar item to be deleted</param>
		public void Delete(Toolbar pos1, ToolbarItem pos2)
		{
			if (pos1 == null)
			{
				throw new ArgumentNullException("pos1");
			}
			if (pos2 == null)
			{
				throw new ArgumentNullException("pos2");
			}

			int index = pos1.Items.IndexOf(pos2);
			if (index < 0)
			{
				throw new ArgumentException("pos2 does not belong to pos1");
			}

			pos1.Items.RemoveAt(index);
			
			ToolbarButton toolbarButton = pos2 as ToolbarButton;
			if (toolbarButton != null)
			{
				// A removed button's command is excluded so that auto placement does not put it
				// back after the user deleted it.
				AddToExcluded(toolbarButton.CommandGuid);
			}
		}


		/// <summary>
		/// Tests if the given toolbar item can be moved up or not
		/// </summary>
		/// <param name="pos1">the parent toolbar</param>
		/// <param name="pos2">the toolbar item to be tested</param>
		/// <returns>true if the item can be moved up, false otherwise</returns>
		public bool CanMoveUp(Toolbar pos1, ToolbarItem pos2)
		{
			if (pos1 == null)
			{
				throw new ArgumentNullException("pos1");
			}
			if (pos2 == null)
			{
				throw new ArgumentNullException("pos2");
			}


			int index = pos1.Items.IndexOf(pos2);
			if (index < 0)
			{
				throw new ArgumentException("pos2 does not belong to pos1");
			}

			return index > 0;
		}


		/// <summary>
		/// Moves the item a step up
		/// </summary>
		/// <param name="pos1">the parent toolbar</param>
		/// <param name="pos2">the toolbar item to be moved up</param>
		public void MoveUp(Toolbar pos1, ToolbarItem pos2)
		{
			if (pos1 == null)
			{
				throw new ArgumentNullException("pos1");
			}
			if (pos2 == null)
			{
				throw new ArgumentNullException("pos2");
			}


			int index = pos1.Items.IndexOf(pos2);
			if (index < 0)
			{
				throw new ArgumentException("pos2 does not belong to pos1");
			}
			
			if (index > 0)
			{
				pos1.Items.RemoveAt(index);
				// Remove, then insert one place earlier; for example index 3 moves to 2 and the
				// former item at 2 moves to 3.
				pos1.Items.Insert(index - 1, pos2);
			}
		}


		/// <summary>
		/// Tests if the given toolbar item can be moved down or not
		/// </summary>
		/// <param name="pos1">the parent toolbar</param>
		/// <param name="pos2">the toolbar item to be tested</param>
		/// <returns>true if the item can be moved down, false otherwise</returns>
		public bool CanMoveDown(Toolbar pos1, ToolbarItem pos2)
		{
			if (pos1 == null)
			{
				throw new ArgumentNullException("pos1");
			}
			if (pos2 == null)
			{
				throw new ArgumentNullException("pos2");
			}


			int index = pos1.Items.IndexOf(pos2);
			if (index < 0)
			{
				throw new ArgumentException("pos2 does not belong to pos1");
			}

			return index < pos1.Items.Count - 1;
		}
		

		/// <summary>
		/// Moves the item a step down
		/// </summary>
		/// <param name="pos1">the parent toolbar</param>
		/// <param name="pos2">the toolbar item to be moved down</param>
		public void MoveDown(Toolbar pos1, ToolbarItem pos2)
		{
			if (pos1 == null)
			{
				throw new ArgumentNullException("pos1");
			}
			if (pos2 == null)
			{
				throw new ArgumentNullException("pos2");
			}
			

			int index = pos1.Items.IndexOf(pos2);
			if (index < 0)
			{
				throw new ArgumentException("pos2 does not belong to pos1");
			}
			
			if (index < pos1.Items.Count - 1)
			{
				pos1.Items.RemoveAt(index);
				// After removal the list is one shorter, so index + 1 is still a valid insert
				// position because the check above guarantees index < Count - 1.
				pos1.Items.Insert(index + 1, pos2);
			}
		}

		#endregion


		#region Internal members

		/// <summary>
		/// Accepts an IToolbarVisitor
		/// </summary>
		/// <param name="visitor">the visitor to be accepted</param> 
		public void Accept(IToolbarVisitor visitor)
		{
			if (visitor == null)
			{
				throw new ArgumentNullException("visitor");
			}
			
			visitor.Visit(this);
		}
		
		#endregion

		#endregion
		
		#region IToolbarConfiguration.Members
		
		/// <summary>
		/// The list of toolbars.
		/// </summary>
		IList<IToolbar> IToolbarConfiguration.Toolbars
		{
			// The same collection instance is returned, so changes made through the interface go
			// straight into the configuration.
			get => _toolbars;
		}
		
		/// <summary>
		/// Finds a toolbar.
		/// </summary>
		/// <param name="culture">
		/// The culture of name to find.
		/// If no culture is specified, all localized names are tried
		/// first, then the default name.
		/// </param>
		/// <param name="stName">The name of the toolbar to find</param>
		/// <returns>The toolbar or null if it was not found</returns>
		IToolbar IToolbarConfiguration.FindToolbar(CultureInfo culture, string stName)
		{
			foreach (IToolbar item in _toolbars)
			{
				if (MatchesName(item, culture, stName))
				{
					return item;
				}
			}
			return null;
		}
		
		private static bool MatchesName(IToolbar toolbar, CultureInfo culture, string stName)
		{
			System.Diagnostics.Debug.Assert(toolbar != null);
			System.Diagnostics.Debug.Assert(stName != null);

			// Without a culture every localized name is tried first, then the default name.
			if (culture == null)
			{
				foreach (CultureInfo c in toolbar.LocalizedNames.Keys)
				{
					if (MatchesName(toolbar, c, stName)) { return true; }
				}
				return toolbar.DefaultName == stName;
			}
			else
			{
				// A culture with no entry falls back to its parent chain until the invariant
				// culture, which compares against the default name.
				if (toolbar.LocalizedNames != null && toolbar.LocalizedNames.ContainsKey(culture))
				{
					return toolbar.LocalizedNames[culture] == stName;
				}
				else if (culture.Equals(CultureInfo.InvariantCulture))
				{
					return toolbar.DefaultName == stName;
				}
				else
				{
					// The recursion ends because the parent chain of a .NET culture always reaches
					// InvariantCulture.
					return MatchesName(toolbar, culture.Parent, stName);
				}
			}
		}

		/// <summary>
		/// Finds a toolbar item with the given command.
		/// </summary>
		/// <param name="commandGuid">The command-GUID of the item to find</param>
		/// <returns>The item or null, if it was not found</returns>
		ICommandToolbarItem IToolbarConfiguration.FindCommandToolbarItem(Guid commandGuid)
		{
			// Returns the first match in toolbar order, then item order; later buttons for the
			// same command are not reported.
			foreach (IToolbar toolbar in _toolbars)
			{
				foreach (IToolbarItemBase item in toolbar.Items)
				{
					ICommandToolbarItem commandToolbarItem = item as ICommandToolbarItem;
					if (commandToolbarItem != null && commandToolbarItem.CommandGuid == commandGuid)
					{
						return commandToolbarItem;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Creates a new toolbar.
		/// </summary>
		/// <param name="stDefaultName">The default name of the toolbar</param>
		/// <returns>The new toolbar</returns>
		IToolbar IToolbarConfiguration.CreateToolbar(string stDefaultName)
		{
			// The toolbar is not added to the list; the caller decides where it goes.
			Toolbar toolbar = new Toolbar();
			toolbar.Name = stDefaultName;
			return toolbar;
		}

		/// <summary>
		/// Creates a new command item.
		/// </summary>
		/// <param name="commandGuid">The GUID of the new toolbar item</param>
		/// <returns>The new item</returns>
		ICommandToolbarItem IToolbarConfiguration.CreateCommandToolbarItem(Guid commandGuid)
		{
			return new ToolbarButton(commandGuid);
		}

		/// <summary>
		/// Creates a new separator item.
		/// </summary>
		/// <returns>The new item</returns>
		ISeparatorToolbarItem IToolbarConfiguration.CreateSeparatorToolbarItem()
		{
			return new ToolbarSeparator();
		}
		
		#endregion

		#region Helpers
		private void AddToExcluded(Guid commandGuid)
		{
			// Keeps the excluded list free of duplicates, so a single RemoveAt in
			// RemoveFromExcluded is enough.
			if (_excludedCommands.IndexOf(commandGuid) < 0)
			{
				_excludedCommands.Add(commandGuid);
			}
		}

		private void RemoveFromExcluded(Guid commandGuid)
		{
			int index = _excludedCommands.IndexOf(commandGuid);
			if (index >= 0)
			{
				_excludedCommands.RemoveAt(index);
			}
		}
		#endregion
		
		#region Structural members
		
		[DefaultSerialization("Toolbars")]
		[DefaultDuplication(DuplicationMethod.Deep)]
		[StorageVersion("3.3.0.0")]
		readonly ToolbarCollection _toolbars = new ToolbarCollection();
		
		[DefaultSerialization("ExcludedCommands")]
		[DefaultDuplication(DuplicationMethod.Deep)]
		[StorageVersion("3.3.0.0")]
		readonly GuidCollection _excludedCommands = new GuidCollection();
		
		#endregion

		#region ToolbarButtonCollector
		/// <summary>
		/// Collects every button of every toolbar; separators and placeholders are ignored.
		/// </summary>
		class ToolbarButtonCollector : IToolbarVisitor
		{
			public ToolbarItemCollection Items
			{
				get	{ return _items; }
			}
			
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
		
			public void Visit(ToolbarButton item)
			{
				_items.Add(item);
			}
			
		
			public void Visit(ToolbarSeparator item)
			{}
			
			public void Visit(ToolbarSlot item)
			{}
			readonly ToolbarItemCollection _items = new ToolbarItemCollection();
		}
		#endregion
		
		#region AutoPlaceCommandVisitor
		/// <summary>
		/// Inserts the command before every placeholder of its category, and through Finish falls
		/// back to a toolbar named after the category.
		/// </summary>
		class AutoPlaceCommandVisitor : IToolbarVisitor
		{
			public AutoPlaceCommandVisitor(ICommand command, ICommandCategory category)
			{
				if (command == null)
				{
					throw new ArgumentNullException("command");
				}

				_command = command;
				_commandGuid = TypeGuidAttribute.FromObject(_command).Guid;
				_category = category;
			}
		
			public bool Finish()
			{
				// _currentStructure is set only when the visitor walked a ToolbarStructure;
				// without that, Finish adds nothing and returns false.
				if (!_bPlaced && _currentStructure != null)
				{
					string stCategory = (_category != null) ? _category.Text : "_NewCommands_";
					Toolbar toolbar = null;

					foreach (Toolbar tb in _currentStructure.Toolbars)
					{
						// Toolbars are matched by their default name only, the first match wins,
						// and a missing toolbar is appended at the end.
						if (tb.Name == stCategory)
						{
							toolbar = tb;
							break;
						}
					}

					if (toolbar == null)
					{
						toolbar = new Toolbar(stCategory);
						_currentStructure.Toolbars.Add(toolbar);
					}

					ToolbarButton toolbarButton = new ToolbarButton(_commandGuid);
					toolbar.Items.Add(toolbarButton);
						
					_bPlaced = true;
				}

				return _bPlaced;
			}
		
			public void Visit(ToolbarStructure item)
			{
				_currentStructure = item;
				foreach (Toolbar toolbar in item.Toolbars)
				{
					toolbar.Accept(this);
				}
			}
			
			public void Visit(Toolbar item)
			{
				_currentToolbar = item;
				for (int i = item.Items.Count - 1; i >= 0; i--)
				{
					item.Items[i].Accept(this);
				}
			}
		
			public void Visit(ToolbarButton item)
			{}
		
			public void Visit(ToolbarSeparator item)
			{}
			
			public void Visit(ToolbarSlot item)
			{
				Guid guidCommandCategory;
				// The category is looked up again for each placeholder, using the same rule as
				// AutoPlaceCommand so that both agree.
				if (APEnvironment.Engine.CommandManager is ICommandManager3 commandManager3)
				{
					guidCommandCategory = commandManager3.GetCommandCategory(_commandGuid);
				}
				else
				{
					guidCommandCategory = _command.Category;
				}
				if (item.CategoryGuid == guidCommandCategory)
				{
					Debug.Assert(_currentToolbar != null);
					
					int index = _currentToolbar.Items.IndexOf(item);
					Debug.Assert(index >= 0);
				
					ToolbarButton toolbarButton = new ToolbarButton(_commandGuid);
					// Inserting in front of the placeholder moves it one index further; the
					// loop in Visit(Toolbar) runs backwards, so the items still to be visited
					// keep their indexes.
					_currentToolbar.Items.Insert(index, toolbarButton);
					
					_bPlaced = true;
				}
			}
			
		
			private readonly ICommand _command;
			private Guid _commandGuid;
			private readonly ICommandCategory _category;
			private bool _bPlaced;
			private ToolbarStructure _currentStructure;
			private Toolbar _currentToolbar;
		}
		#endregion
	}
}

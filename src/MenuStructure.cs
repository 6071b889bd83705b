/*
 * Holds a menu as a tree of items: popups with children, command items, category slots and
 * separators. Alongside the tree it keeps a list of excluded command GUIDs and a command icon
 * configuration, and it exposes lookup and item creation through IMenuConfiguration. Visitors walk
 * the tree by double dispatch: Accept calls the visitor's Visit on the structure, and each Visit
 * for a container forwards Accept to its children. CollectUnconfiguredCommands combines the
 * command manager's commands, the excluded list and a collecting visitor. AutoPlaceCommandVisitor
 * uses the same walk to insert a command next to a slot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using System.Xml.Serialization;

namespace PELTELOR.ElreVia.Frame
{
  /// <summary>
  /// The contents of a menu/context menu.
  /// The following commands are not included:
  /// - all toolbar commands
  /// </summary>
  [TypeGuid("{5AEA4066-287C-45d9-B9AF-64EF7D1CA8B5}")]
  [StorageVersion("3.3.0.0")]
  public partial class MenuStructure : GenericObject2, IMenuItemAcceptor, IMenuConfiguration2, IMenuConfiguration
  {
    #region Constructor

    public MenuStructure()
    {
      // The root collection is handed to SetAndReleaseMenuItemOwner.Handle here and again in
      // AfterDeserialize, so both freshly built and loaded structures go through it.
      SetAndReleaseMenuItemOwner.Handle(_items);
    }

    #endregion

    #region Virtual functions

    public override void AfterDeserialize()
    {
      base.AfterDeserialize();

      // Each root item is pointed back at _items after loading. GetPosition throws
      // ArgumentException for an item whose Owner is null, and Place reads Owner to find where to
      // insert.
      foreach (MenuItem item in _items)
        item.Owner = _items;

      SetAndReleaseMenuItemOwner.Handle(_items);
    }
    #endregion

    #region Data Items

    #region Items

    /// <summary>
    /// Root level of the tree. It is readonly, so LoadHistorical clears and refills it rather than
    /// replacing it, and the IMenuConfiguration.Items view returns this same collection.
    /// </summary>
    [DefaultSerialization("Items")]
    [StorageVersion("3.3.0.0")]
    [DefaultDuplication(DuplicationMethod.Clone)]
    readonly MenuItemCollection _items = new MenuItemCollection();

    /// <summary>
    /// Returns the collection of root <see cref="T:ElreVia.MenuItem"/> objects.
    /// </summary>
    public MenuItemCollection Items { get { return _items; } }
    #endregion

    #region ExcludedCommands

    /// <summary>
    /// Commands listed here are left out of CollectUnconfiguredCommands. AddToExcluded adds entries
    /// without duplicates, and RemoveFromExcluded takes them out again when a command is placed.
    /// </summary>
    [DefaultSerialization("ExcludedCommands")]
    [StorageVersion("3.3.0.0")]
    [DefaultDuplication(DuplicationMethod.Clone)]
    readonly GuidCollection _excludedCommands = new GuidCollection();


    /// <summary>
    /// Returns, in sorted order, the GUIDs of commands known to the command manager that are
    /// neither excluded nor used by any CommandMenuItem at any depth. Example: commands A, B and C,
    /// with B excluded and C inside a popup, give [A].
    /// </summary>
    public Guid[] CollectUnconfiguredCommands()
    {
      GuidCollection guidCollection = new GuidCollection();

      // Collect all available commands
      foreach (ICommand command in APEnvironment.Engine.CommandManager.Commands)
      {
        // A command whose type GUID cannot be read is skipped silently instead of aborting the
        // whole collection.
        try
        {
          guidCollection.Add(TypeGuidAttribute.FromObject(command).Guid);
        }
        catch
        {
        }
      }
      // Sorting is required because both removal loops locate entries with BinarySearch, which
      // depends on sorted order. RemoveAt keeps the rest sorted. If the manager reports the same
      // GUID twice, each removal takes out only one copy.
      guidCollection.Sort();


      // Remove excluded commands
      foreach (Guid excludedGuid in _excludedCommands)
      {
        int index = guidCollection.BinarySearch(excludedGuid);
        if (index >= 0)
          guidCollection.RemoveAt(index);
      }

      // Remove used commands
      CommandMenuItemCollector visitor = new CommandMenuItemCollector();
      // The collector gathers every command item, including several that share a GUID. Once the
      // first of them removes the entry, later searches return a negative index and are ignored.
      Accept(visitor);
      foreach (CommandMenuItem item in visitor.Items)
      {
        int index = guidCollection.BinarySearch(item.CommandGuid);
        if (index >= 0)
          guidCollection.RemoveAt(index);
      }

      // Convert
      Guid[] guids = new Guid[guidCollection.Count];
      int nIndex = 0;
      // Copies into a plain array, so the caller gets a snapshot separate from the working
      // collection.
      foreach (Guid guid in guidCollection)
      {
        guids[nIndex++] = guid;
      }

      return guids;
    }

    /// <summary>
    /// Collects every CommandMenuItem by recursing into the root and popup children; slots and
    /// separators add nothing.
    /// </summary>
    class CommandMenuItemCollector : IMenuItemVisitor
    {
      MenuItemCollection _items = new MenuItemCollection();

      public MenuItemCollection Items { get { return _items; } }

      public void Visit(MenuStructure item)
      {
        foreach (MenuItem subItem in item.Items)
          subItem.Accept(this);
      }

      public void Visit(PopupMenuItem item)
      {
        foreach (MenuItem subItem in item.Items)
          subItem.Accept(this);
      }

      public void Visit(CommandMenuItem item)
      {
        _items.Add(item);
      }

      public void Visit(SlotMenuItem item)
      {
      }

      public void Visit(SeparatorMenuItem item)
      {
      }
    }
    #endregion

    #region CommandIconConfiguration

    public CommandIconConfiguration CommandIconConfiguration { get { return _commandIconConfiguration; } }
    /// <summary>
    /// The configuration object is created once and never replaced. Persistence goes through the
    /// string property below, which serializes it to and from text under the name
    /// CommandIconConfiguration2.
    /// </summary>
    readonly CommandIconConfiguration _commandIconConfiguration = new CommandIconConfiguration();
    [DefaultSerialization("CommandIconConfiguration2")]
    [StorageVersion("3.5.12.0")]
    [DefaultDuplication(DuplicationMethod.Clone)]
    [StorageDefaultValue(null)]
    string SerializableCommandIconConfiguration
    {
      get
      {
        return _commandIconConfiguration.SerializeToString();
      }

      set
      {
        _commandIconConfiguration.DeserializeFromString(value);
      }
    }

    ICommandIconConfiguration IMenuConfiguration2.CommandIconConfiguration { get { return _commandIconConfiguration; } }
    #endregion

    #endregion

    #region Unampersandify
    /// <summary>
    /// Strips every ampersand, e.g. "&amp;File" becomes "File". A doubled "&amp;&amp;" is removed
    /// entirely rather than reduced to one, and a null argument throws NullReferenceException.
    /// </summary>
    internal static string Unampersandify(string st)
    {
      return st.Replace("&", "");
    }
    #endregion

    #region AutoPlaceCommandVisitor

    /// <summary>
    /// Inserts a command before the first slot whose category matches; if none matches, Finish uses
    /// the last slot with an empty category. It walks copies of the item lists, as it inserts into them.
    /// </summary>
    class AutoPlaceCommandVisitor : IMenuItemVisitor
    {
      readonly ICommand _command;
      Guid _commandGuid;
      /// <summary>
      /// Once set, no further slot receives the command; the flag is also the result of Finish.
      /// </summary>
      bool _bPlaced = false;
      SlotMenuItem _unknownSlotMenuItem = null;

      public AutoPlaceCommandVisitor(ICommand command)
      {
        if (command == null)
          throw new ArgumentNullException("command");

        _command = command;
        // The GUID is resolved once and used both for the category lookup and for the inserted
        // CommandMenuItem.
        _commandGuid = TypeGuidAttribute.FromObject(_command).Guid;
      }

      /// <summary>
      /// Must be called after Accept, because the fallback placement happens only here. Skipping it
      /// leaves the command unplaced whenever no slot category matched.
      /// </summary>
      public bool Finish()
      {
        if (!_bPlaced && _unknownSlotMenuItem != null)
          Place(_unknownSlotMenuItem);

        return _bPlaced;
      }

      public void Visit(MenuStructure item)
      {
        // The foreach casts each IMenuItemBase to MenuItem, so an entry of another type would
        // throw InvalidCastException.
        foreach (MenuItem subItem in new List<IMenuItemBase>(item.Items))
          subItem.Accept(this);
      }

      public void Visit(PopupMenuItem item)
      {
        foreach (MenuItem subItem in new List<IMenuItemBase>(item.Items))
          subItem.Accept(this);
      }

      public void Visit(CommandMenuItem item)
      {
      }

      public void Visit(SlotMenuItem item)
      {
        Guid categoryGuid;
        // The category is looked up again for every slot visited. ICommandManager3 is preferred,
        // and the command's own Category is used when the manager lacks that interface.
        ICommandManager3 commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
        if (commandManager3 != null)
        {
          categoryGuid = commandManager3.GetCommandCategory(_commandGuid);
        }
        else
        {
          categoryGuid = _command.Category;
        }

        // Only the first matching slot receives the command; later matching slots are skipped.
        if (!_bPlaced && item.CategoryGuid == categoryGuid)
        {
          Place(item);
          return;
        }

        // This also runs after placement has happened, but the slot recorded then is never used,
        // because Finish checks _bPlaced first.
        if (item.CategoryGuid == Guid.Empty)
          _unknownSlotMenuItem = item;
      }

      public void Visit(SeparatorMenuItem item)
      {
      }

      /// <summary>
      /// The new item is inserted at the slot's own index, which pushes the slot one place down;
      /// the slot itself stays. Example: [X, Slot] becomes [X, Cmd, Slot].
      /// </summary>
      void Place(MenuItem slotMenuItem)
      {
        Debug.Assert(slotMenuItem != null);

        MenuItemCollection parentItems = slotMenuItem.Owner;
        Debug.Assert(parentItems != null);
        int nIndex = parentItems.IndexOf(slotMenuItem);
        Debug.Assert(nIndex >= 0);

        CommandMenuItem item = new CommandMenuItem(_commandGuid);
        parentItems.Insert(nIndex, item);
        _bPlaced = true;
      }

    }
    #endregion

    #region IMenuConfiguration

    #region Items
    /// <summary>
    /// Returns the live root collection, not a copy, so changes made through the interface affect
    /// this structure.
    /// </summary>
    IList<IMenuItemBase> IMenuConfiguration.Items { get { return _items; } }
    #endregion

    #region FindPopupMenuItem
    /// <summary>
    /// menuPath lists popup names from the root downward. With an empty menuPath, the first popup
    /// encountered causes an IndexOutOfRangeException.
    /// </summary>
    IPopupMenuItem IMenuConfiguration.FindPopupMenuItem(CultureInfo culture, params string[] menuPath)
    {
      return FindItemByPath(_items, culture, menuPath, 0);
    }

    /// <summary>
    /// At each level the first popup whose name matches the current segment is followed. A
    /// same-named sibling is never tried, even if the deeper search fails. Example: ["File",
    /// "Recent"] finds File at the root, then Recent among its items; the result is null if any
    /// segment is missing.
    /// </summary>
    static IPopupMenuItem FindItemByPath(IList<IMenuItemBase> coll, CultureInfo culture, string[] menuPath, int nMenuPathIndex)
    {
      Debug.Assert(coll != null);

      foreach (IMenuItemBase item in coll)
      {
        IPopupMenuItem popupItem = item as IPopupMenuItem;
        if (popupItem != null && MatchesName(popupItem, culture, menuPath[nMenuPathIndex]))
        {
          if ((nMenuPathIndex + 1) < menuPath.Length)
            return FindItemByPath(popupItem.Items, culture, menuPath, nMenuPathIndex + 1);
          else
            return popupItem;
        }
      }

      return null;
    }

    /// <summary>
    /// A null culture accepts any name: every culture key in LocalizedNames is tried, then
    /// DefaultName. With a culture, the parent chain is walked up to InvariantCulture, which
    /// compares DefaultName. Example: de-AT without an entry falls back to de, then to invariant.
    /// </summary>
    static bool MatchesName(IPopupMenuItem item, CultureInfo culture, string stName)
    {
      Debug.Assert(item != null);
      Debug.Assert(stName != null);

      if (culture == null)
      {
        if (item.LocalizedNames != null)
        {
          foreach (CultureInfo localCulture in item.LocalizedNames.Keys)
          {
            if (MatchesName(item, localCulture, stName))
              return true;
          }
        }

        return item.DefaultName == stName;
      }

      // A localized name that is present is final: a mismatch returns false without consulting the
      // parent culture or DefaultName.
      if (item.LocalizedNames != null
        && item.LocalizedNames.ContainsKey(culture))
        return item.LocalizedNames[culture] == stName;

      if (Object.Equals(culture, CultureInfo.InvariantCulture))
        return item.DefaultName == stName;

      // The Parent of InvariantCulture is InvariantCulture itself, so the invariant check above is
      // what ends this recursion.
      return MatchesName(item, culture.Parent, stName);
    }
    #endregion

    #region FindCommandMenuItem
    ICommandMenuItem IMenuConfiguration.FindCommandMenuItem(Guid commandGuid)
    {
      return FindItemByCommandGuid(_items, commandGuid);
    }

    /// <summary>
    /// Searches depth-first in item order and returns the first command item with that GUID,
    /// descending into popups. Items that are neither commands nor popups are skipped.
    /// </summary>
    static ICommandMenuItem FindItemByCommandGuid(IList<IMenuItemBase> coll, Guid commandGuid)
    {
      Debug.Assert(coll != null);

      foreach (IMenuItemBase item in coll)
      {
        ICommandMenuItem commandItem = item as ICommandMenuItem;
        if (commandItem != null)
        {
          if (commandItem.CommandGuid == commandGuid)
            return commandItem;
        }
        else
        {
          IPopupMenuItem popupItem = item as IPopupMenuItem;
          if (popupItem != null)
          {
            ICommandMenuItem foundItem = FindItemByCommandGuid(popupItem.Items, commandGuid);
            if (foundItem != null)
              return foundItem;
          }
        }
      }

      return null;
    }
    #endregion

    #region CreatePopupMenuItem
    /// <summary>
    /// The popup is created detached with only its text set; it is not added to any collection, so
    /// the caller must insert it.
    /// </summary>
    IPopupMenuItem IMenuConfiguration.CreatePopupMenuItem(string stDefaultName)
    {
      return new PopupMenuItem()
      {
        Text = stDefaultName,
      };
    }
    #endregion

    #region CreateCommandMenuItem
    ICommandMenuItem IMenuConfiguration.CreateCommandMenuItem(Guid commandGuid)
    {
      return new CommandMenuItem(commandGuid);
    }
    #endregion

    #region CreateSeparatorMenuItem
    ISeparatorMenuItem IMenuConfiguration.CreateSeparatorMenuItem()
    {
      return new SeparatorMenuItem();
    }
    #endregion
    #endregion
  }
}

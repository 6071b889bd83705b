/*
 * Editing operations on the menu tree that keep the excluded-command list in step with it. Placing
 * a command removes its GUID from the exclusions, while deleting or replacing a command item adds
 * it. Every position-based edit first calls GetPosition, which turns an item into its owning
 * collection and index; null means the start of the root list. AutoPlaceCommand runs
 * AutoPlaceCommandVisitor through Accept and then Finish. LoadHistorical rebuilds the root list
 * from an older XML layout.
 */
using System;
using System.Diagnostics;
using System.Xml;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Frame
{
  public partial class MenuStructure
  {
    #region Public functions

    #region AutoPlace
    /// <summary>
    /// This functions looks for an empty menu item with the given command's
    /// category and replaces this item.
    /// </summary>
    /// <param name="commandGuid"></param>
    public bool AutoPlaceCommand(Guid commandGuid)
    {
      // Any exception, from the command lookup or from the placement, is turned into false, so a
      // failure reports the same as finding no slot.
      try
      {
        ICommand command = APEnvironment.Engine.CommandManager.GetCommand(commandGuid);
        if (command != null)
        {
          AutoPlaceCommandVisitor visitor = new AutoPlaceCommandVisitor(command);
          Accept(visitor);
          return visitor.Finish();
        }
        else
        {
          return false;
        }
      }
      catch
      {
        return false;
      }
    }
    #endregion

    #region ExcludeCommand
    /// <summary>
    /// This function don't allows that a command is place elsewhere in the menus/context menus than in standard.
    /// </summary>
    /// <param name="commandGuid"></param>
    public void ExcludeCommand(Guid commandGuid)
    {
      // Only records the GUID as excluded; existing menu items for the command stay in the tree.
      AddToExcluded(commandGuid);
    }
    #endregion

    #region Menu/Toolbar Configuration
    #region NewItem
    /// <summary>
    /// Placement depends on the position. A popup receives the command as its first child, any
    /// other item gets it inserted before itself in its own list, and null puts it at the start of
    /// the root list.
    /// </summary>
    public MenuItem NewItem(MenuItem position, Guid commandGuid)
    {
      MenuItemCollection owner;
      int nIndex;
      GetPosition(position, out owner, out nIndex);

      RemoveFromExcluded(commandGuid);
      // add menu item
      CommandMenuItem item = new CommandMenuItem(commandGuid);
      PopupMenuItem popupItem = position as PopupMenuItem;
      if (popupItem != null)
      {
        popupItem.Items.Insert(0, item);
      }
      else
      {
        owner.Insert(nIndex, item);
      }
      return item;
    }
    #endregion

    #region NewPopup
    /// <summary>
    /// Unlike NewItem, a popup position is not entered: the new popup goes before the position in
    /// the same list.
    /// </summary>
    public MenuItem NewPopup(MenuItem position)
    {
      MenuItemCollection owner;
      int nIndex;
      GetPosition(position, out owner, out nIndex);

      // add menu item
      PopupMenuItem item = new PopupMenuItem();
      owner.Insert(nIndex, item);
      return item;
    }
    #endregion

    #region NewSeparator
    /// <summary>
    /// Uses the same placement rules as NewItem; a separator holds no command, so the excluded list
    /// is unchanged.
    /// </summary>
    public MenuItem NewSeparator(MenuItem position)
    {
      MenuItemCollection owner;
      int nIndex;
      GetPosition(position, out owner, out nIndex);

      // add menu item
      SeparatorMenuItem item = new SeparatorMenuItem();
      PopupMenuItem popupItem = position as PopupMenuItem;
      if (popupItem != null)
      {
        popupItem.Items.Insert(0, item);
      }
      else
      {
        owner.Insert(nIndex, item);
      }

      return item;
    }
    #endregion

    #region CanModifyItem
    public bool CanModifyItem(MenuItem position)
    {
      return position is CommandMenuItem;
    }
    #endregion

    #region ModifyItem
    /// <summary>
    /// A command item is replaced by a new command item, and a slot by a new slot of the given
    /// category, at the same index. Any other type returns null with nothing changed.
    /// </summary>
    public MenuItem ModifyItem(MenuItem position, Guid commandOrCategoryGuid)
    {
      MenuItemCollection owner;
      int nIndex;
      GetPosition(position, out owner, out nIndex);

      // CommandMenuItem
      if (position is CommandMenuItem)
      {
        CommandMenuItem oldItem = (CommandMenuItem)position;

        // Remove the old CommandMenuItem.
        // And add the new one.
        owner.RemoveAt(nIndex);
        // The old GUID is excluded before the new one is un-excluded, so replacing a command with
        // itself leaves it not excluded.
        AddToExcluded(oldItem.CommandGuid);

        CommandMenuItem newItem = new CommandMenuItem(commandOrCategoryGuid);
        owner.Insert(nIndex, newItem);
        RemoveFromExcluded(commandOrCategoryGuid);

        return newItem;
      }

      // PlaceholderMenuItem
      if (position is SlotMenuItem)
      {
        // Remove the old SlotMenuItem.
        // And add the new one.
        owner.RemoveAt(nIndex);

        SlotMenuItem newItem = new SlotMenuItem(commandOrCategoryGuid);
        owner.Insert(nIndex, newItem);
        // There is no need to call RemoveFromExcluded because it was not
        // in the list from the first moment.

        return newItem;
      }

      // Other item types cannot be modified.
      return null;
    }
    #endregion

    #region Delete
    /// <summary>
    /// Popup children are deleted from last to first, so the indices of children not yet deleted
    /// stay valid. Each nested command is excluded before the popup itself is removed.
    /// </summary>
    public void Delete(MenuItem position)
    {
      PopupMenuItem popupItem = position as PopupMenuItem;
      if (popupItem != null)
      {
        for (int i = popupItem.Items.Count - 1; i >= 0; i--)
        {
          Delete(popupItem.Items[i]);
        }
      }

      MenuItemCollection owner;
      int nIndex;
      GetPosition(position, out owner, out nIndex);

      owner.RemoveAt(nIndex);

      CommandMenuItem commandItem = position as CommandMenuItem;
      if (commandItem != null)
      {
        AddToExcluded(commandItem.CommandGuid);
      }

    }
    #endregion

    #region CanMoveUp
    public bool CanMoveUp(MenuItem position)
    {
      int nIndex;
      MenuItemCollection owner;
      GetPosition(position, out owner, out nIndex);

      return (nIndex > 0);
    }
    #endregion

    #region MoveUp
    public void MoveUp(MenuItem position)
    {
      MenuItemCollection owner;
      int nIndex;
      GetPosition(position, out owner, out nIndex);

      if (nIndex > 0)
      {
        // Removing and reinserting at the previous index swaps the item with its previous sibling.
        owner.RemoveAt(nIndex);
        owner.Insert(nIndex - 1, position);
      }
    }
    #endregion

    #region CanMoveDown
    public bool CanMoveDown(MenuItem position)
    {
      MenuItemCollection owner;
      int nIndex;
      GetPosition(position, out owner, out nIndex);

      // Example: in a list of three items, index 2 is the last, so the result is false; a null
      // position checks root index 0.
      return (nIndex < (owner.Count - 1));
    }
    #endregion

    #region MoveDown
    public void MoveDown(MenuItem position)
    {
      MenuItemCollection owner;
      int nIndex;
      GetPosition(position, out owner, out nIndex);

      if (nIndex < (owner.Count - 1))
      {
        owner.RemoveAt(nIndex);
        owner.Insert(nIndex + 1, position);
      }
    }
    #endregion

    #region NewPlaceholder
    /// <summary>
    /// Uses the same placement rules as NewItem but creates a slot for a category; slots hold no
    /// command, so the excluded list is untouched.
    /// </summary>
    public MenuItem NewPlaceholder(MenuItem position, Guid categoryGuid)
    {
      MenuItemCollection owner;
      int nIndex;
      GetPosition(position, out owner, out nIndex);

      // add menu item
      SlotMenuItem item = new SlotMenuItem(categoryGuid);
      PopupMenuItem popupItem = position as PopupMenuItem;
      if (popupItem != null)
      {
        popupItem.Items.Insert(0, item);
      }
      else
      {
        owner.Insert(nIndex, item);
      }
      return item;
    }
    #endregion
    #endregion

    #region Accept
    /// <summary>
    /// Entry point for all visitors; the visitor's Visit overload for the structure decides whether
    /// to descend into the root items.
    /// </summary>
    public void Accept(IMenuItemVisitor visitor)
    {
      if (visitor == null)
        throw new ArgumentNullException("visitor");
      visitor.Visit(this);
    }
    #endregion

    #region LoadHistorical
    /// <summary>
    /// The root list is cleared before parsing, so a false result leaves a partly rebuilt menu
    /// rather than the previous one.
    /// </summary>
    public bool LoadHistorical(XmlDocument document)
    {
      if (document == null)
        throw new ArgumentNullException("document");

      // reset Menu structure
      _items.Clear();

      foreach (XmlNode node in document.DocumentElement.ChildNodes)
      {
        if (!LoadHistorical(_items, node))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Only elements named Item are used. A Command attribute makes a command item and takes
    /// precedence over Text; Text "-" makes a separator, and any other Text makes a popup. Other
    /// nodes are ignored. A malformed GUID throws inside the try and yields false.
    /// </summary>
    bool LoadHistorical(MenuItemCollection coll, XmlNode node)
    {
      Debug.Assert(coll != null);
      Debug.Assert(node != null);

      try
      {
        if (String.Compare(node.Name, "Item") == 0)
        {
          // command item
          if (node.Attributes["Command"] != null)
          {
            string stCommand = node.Attributes["Command"].Value;

            CommandMenuItem item = new CommandMenuItem(new Guid(stCommand));
            coll.Add(item);
          }
          else if (node.Attributes["Text"] != null)
          {
            string stText = node.Attributes["Text"].Value;
            if (stText == "-")
            {
              SeparatorMenuItem item = new SeparatorMenuItem();
              coll.Add(item);
            }
            else
            {
              PopupMenuItem item = new PopupMenuItem();
              item.Text = stText;
              coll.Add(item);

              // A false from any child stops loading at once, and the items already added stay in
              // place.
              foreach (XmlNode subnode in node.ChildNodes)
                if (!LoadHistorical(item.Items, subnode))
                  return false;
            }
          }
        }

        return true;
      }
      catch
      {
        return false;
      }
    }
    #endregion
    #endregion

    #region Helpers
    /// <summary>
    /// A null position stands for the start of the root list. An item with an Owner is expected to
    /// be found in it, but that is only asserted.
    /// </summary>
    void GetPosition(MenuItem position, out MenuItemCollection owner, out int nIndex)
    {
      if (position != null)
      {
        owner = position.Owner;
        if (owner == null)
          throw new ArgumentException("Menuitem does not have an owner.");

        nIndex = owner.IndexOf(position);
        Debug.Assert(nIndex >= 0);
      }
      else
      {
        owner = _items;
        nIndex = 0;
      }
    }

    /// <summary>
    /// Checking IndexOf first keeps entries unique, so deleting the same command repeatedly stores
    /// it once.
    /// </summary>
    void AddToExcluded(Guid commandGuid)
    {
      if (_excludedCommands.IndexOf(commandGuid) < 0)
        _excludedCommands.Add(commandGuid);
    }

    /// <summary>
    /// Removes a single occurrence; entries added through AddToExcluded are unique, so for those
    /// one removal clears the GUID.
    /// </summary>
    void RemoveFromExcluded(Guid commandGuid)
    {
      int nIndex;
      nIndex = _excludedCommands.IndexOf(commandGuid);
      if (nIndex >= 0)
        _excludedCommands.RemoveAt(nIndex);

    }
    #endregion
  }
}

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// Configuration of command icons.
    /// </summary>
    [TypeGuid("5EE712A3-B803-409F-86F5-0BE320BE2AAB"), StorageVersion("3.5.10.0")]
    public class CommandIconConfiguration : GenericObject2, ICommandIconConfiguration
    {
        /// <summary>
        /// Collection of command icons.
        /// </summary>
        public CommandIconCollection Items
        {
            get
            {
                return _items;
            }
        }

        #region Implements ICommandIconConfiguration

        IList<ICommandIcon> ICommandIconConfiguration.Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Creates a <see cref="ICommandIcon"/> instance.
        /// </summary>
        /// <param name="commandGuid">GUID attribute of command of <see cref="CommandBase"/>.</param>
        /// <param name="smallIcon">Small sized image</param>
        /// <param name="largeIcon">Large sized image</param>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="commandGuid"/> is <see cref="Guid.Empty"/>.</exception>
        /// <exception cref="ArgumentNullException">The both icons are <b>null</b>.</exception>
        /// <returns>Created instance</returns>
        ICommandIcon ICommandIconConfiguration.CreateCommandIcon(Guid commandGuid, Icon smallIcon, Icon largeIcon)
        {
            if (commandGuid == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException("commandGuid", "Command Guid is empty.");
            }
            if (smallIcon == null && largeIcon == null)
            {
                throw new ArgumentNullException("smallIcon, largeIcon", "Both icons are null.");
            }
            return new CommandIcon(commandGuid, smallIcon, largeIcon);
        }

        /// <summary>
        /// Finds the command icon by the command GUID.
        /// </summary>
        /// <param name="commandGuid">GUID of the command</param>
        /// <returns>Found command icon, <b>null</b> if is not assigned any</returns>
        ICommandIcon ICommandIconConfiguration.FindCommandIcon(Guid commandGuid)
        {
            return FindCommandIcon(_items, commandGuid);
        }

        #endregion

        /// <summary>
        /// Finds the command icon by the command GUID.
        /// </summary>
        /// <param name="commandGuid">GUID of the command</param>
        /// <returns>Found command icon, <b>null</b> if is not assigned any</returns>
        public CommandIcon FindCommandIcon(Guid commandGuid)
        {
            return FindCommandIcon(_items, commandGuid);
        }

        /// <summary>
        /// Assigns the small icon to the command.
        /// </summary>
        /// <param name="commandGuid">GUID of the command</param>
        /// <param name="smallIcon">Small sized icon, <b>null</b> to remove any icon</param>
        public void AssignSmallIcon(Guid commandGuid, Icon smallIcon)
        {
            var currentCommandIcon = FindCommandIcon(_items, commandGuid);
            if (currentCommandIcon != null)
            {
                // The entry is replaced by a new object, not changed in place, so the command
                // keeps its position in the list. A null small icon with no large icon still
                // leaves an entry here.
                var newCommandIcon = new CommandIcon(commandGuid, smallIcon, currentCommandIcon.LargeIcon);
                var index = _items.IndexOf(currentCommandIcon);
                _items.RemoveAt(index);
                _items.Insert(index, newCommandIcon);
            }
            else
            {
                // No entry exists yet, so the new one is appended at the end. A null icon still
                // adds an entry that holds no icons.
                var newCommandIcon = new CommandIcon(commandGuid, smallIcon, null);
                _items.Add(newCommandIcon);
            }
        }

        /// <summary>
        /// Assigns the large icon to the command.
        /// </summary>
        /// <param name="commandGuid">GUID of the command</param>
        /// <param name="largeIcon">Large sized icon, <b>null</b> to remove any icon</param>
        public void AssignLargeIcon(Guid commandGuid, Icon largeIcon)
        {
            var currentCommandIcon = FindCommandIcon(_items, commandGuid);
            if (currentCommandIcon != null)
            {
                // This keeps the existing small icon and swaps only the large one, at the same
                // index, so the command's order does not change.
                var newCommandIcon = new CommandIcon(commandGuid, currentCommandIcon.SmallIcon, largeIcon);
                var index = _items.IndexOf(currentCommandIcon);
                _items.RemoveAt(index);
                _items.Insert(index, newCommandIcon);
            }
            else
            {
                var newCommandIcon = new CommandIcon(commandGuid, null, largeIcon);
                _items.Add(newCommandIcon);
            }
        }

        /// <summary>
        /// Removes the small icon from the command.
        /// </summary>
        /// <param name="commandGuid">GUID of the command</param>
        public void RemoveSmallIcon(Guid commandGuid)
        {
            var currentCommandIcon = FindCommandIcon(_items, commandGuid);
            if (currentCommandIcon != null)
            {
                // An entry is dropped only when neither icon would remain; otherwise a copy
                // without the small icon takes its place at the same index.
                if (currentCommandIcon.LargeIcon != null)
                {
                    var newCommandIcon = new CommandIcon(commandGuid, null, currentCommandIcon.LargeIcon);
                    var index = _items.IndexOf(currentCommandIcon);
                    _items.RemoveAt(index);
                    _items.Insert(index, newCommandIcon);
                }
                else
                {
                    // The entry had no large icon, so removing the small one would leave it empty,
                    // and the whole entry is removed instead.
                    _items.Remove(currentCommandIcon);
                }
            }
        }

        /// <summary>
        /// Removes the large icon from the command.
        /// </summary>
        /// <param name="commandGuid">GUID of the command</param>
        public void RemoveLargeIcon(Guid commandGuid)
        {
            var currentCommandIcon = FindCommandIcon(_items, commandGuid);
            if (currentCommandIcon != null)
            {
                // This mirrors RemoveSmallIcon: the entry is replaced while the small icon
                // survives, and removed once both icons are gone.
                if (currentCommandIcon.SmallIcon != null)
                {
                    var newCommandIcon = new CommandIcon(commandGuid, currentCommandIcon.SmallIcon, null);
                    var index = _items.IndexOf(currentCommandIcon);
                    _items.RemoveAt(index);
                    _items.Insert(index, newCommandIcon);
                }
                else
                {
                    _items.Remove(currentCommandIcon);
                }
            }
        }

        /// <summary>
        /// Determines if the command has any icon.
        /// </summary>
        /// <param name="commandGuid">GUID of the command</param>
        /// <returns><b>true</b>, if the properites #SmallIcon or #LargeIcon isn't <b>null</b></returns>
        public bool HasAnyCommandIcon(Guid commandGuid)
        {
            var currentCommandIcon = FindCommandIcon(_items, commandGuid);
            // The icon checks matter because the assign methods can store an entry whose icons are
            // both null.
            return (currentCommandIcon != null) && (currentCommandIcon.SmallIcon != null || currentCommandIcon.LargeIcon != null);
        }
        /// <summary>
        /// Finds the command icon by it's CommandGuid
        /// </summary>
        /// <param name="items">Enumerable of command icons</param>
        /// <param name="commandGuid">GUID of the command</param>
        /// <returns>Found item</returns>
        static CommandIcon FindCommandIcon(CommandIconCollection items, Guid commandGuid)
        {
            // Every lookup, removal and assignment passes through here, so an empty GUID throws
            // instead of matching an entry that was never given a GUID.
            if (commandGuid == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException("commandGuid", "Command GUID is empty");
            }

            // The first match wins. The assign and remove methods replace entries instead of
            // adding duplicates, so one entry per GUID is expected.
            foreach (CommandIcon commandIcon in items)
            {
                if (commandIcon.CommandGuid == commandGuid)
                {
                    return commandIcon;
                }
            }
            return null;
        }

        internal string SerializeToString()
        {
            // An empty or null collection yields null instead of an XML document with no children,
            // and DeserializeFromString treats null as empty.
            if (Items?.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(sb))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("CommandIconConfiguration");
                    // This casts to CommandIcon because only that class can write itself. An entry
                    // of another ICommandIcon type added through the interface list would throw
                    // here.
                    foreach (var item in Items)
                    {
                        ((CommandIcon)item).Serialize(writer);
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                return sb.ToString();
            }
            return null;
        }

        internal void DeserializeFromString(string value)
        {
            // The collection is replaced before parsing starts, so a failure partway through
            // leaves the entries read so far and drops the earlier content.
            _items = new CommandIconCollection();
            try
            {
                // Null, empty or whitespace text gives an empty collection, matching the null that
                // SerializeToString returns when there are no items.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    var document = new XmlDocument();
                    document.LoadXml(value);
                    // Only direct CommandIcon children of the root are read, and any other
                    // elements are ignored.
                    foreach (var el in document.DocumentElement.ChildNodes.OfType<XmlElement>().Where(el => el.Name == "CommandIcon"))
                    {
                        var commandIcon = new CommandIcon();
                        commandIcon.Deserialize(el);
                        _items.Add(commandIcon);
                    }
                }
            }
            catch { }
        }

        private CommandIconCollection _items = new CommandIconCollection();
    }
}

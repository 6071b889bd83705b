using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// Provides extension methods for different data types
    /// </summary>
    internal static class MethodExtensions
    {
        /// <summary>
        /// Serialises the icon in icon-file format through a memory stream and returns the bytes.
        /// </summary>
        public static byte[] ToBytes(this Icon icon)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                icon.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The stream is disposed before the icon is returned, so the Icon must keep no reference
        /// to it once built.
        /// </summary>
        public static Icon ToIcon(this byte[] bytes)
        {
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                return new Icon(ms);
            }
        }

        /// <summary>
        /// Walks up the parents of every ToolStripItem and returns the first <see cref="ContextMenuStrip"/> it finds. 
        /// Unlike the Parent property which returns null after it was parented to another element.
        /// </summary>
        /// <see cref="ToolStripItem.GetCurrentParent"/>
        /// <returns>The i.e. the <see cref="ContextMenuStrip"/> belonging to the <see cref="ToolStripItem"/></returns>
        public static ContextMenuStrip GetContextMenuStrip(this ToolStripItem item)
        {
            // Starts at the item itself; a top-level item whose parent is already a
            // ContextMenuStrip ends the walk at once.
            ToolStripItem result = item;

            // Climbs through nested drop-downs via each drop-down's OwnerItem until a
            // ContextMenuStrip is reached or the parent is no drop-down at all.
            while (!(result.GetCurrentParent() is ContextMenuStrip) && (result.GetCurrentParent() is ToolStripDropDown))
            {
                result = (result.GetCurrentParent() as ToolStripDropDown).OwnerItem;
            }

            // Returns null when the chain ends at something other than a ContextMenuStrip, for
            // example a menu bar.
            return result.GetCurrentParent() as ContextMenuStrip;
        }
    }
}

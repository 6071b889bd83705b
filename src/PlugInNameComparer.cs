using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using PELTELOR.ElreVia.Core.Plugins;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// The comparer to compare two ListViewItem by asc or desc
    /// </summary>
    public class PlugInNameComparer : IComparer
    {
        public bool Ascending { get; set; } = true;
        public int Column { get; set; }
        private readonly System.Collections.CaseInsensitiveComparer _comparer;

        internal PlugInNameComparer()
        {
            this._comparer = new System.Collections.CaseInsensitiveComparer();
        }

        /// <summary>
        /// Sorts list view rows by the text of sub-item Column. The comparison ignores case using
        /// the current culture.
        /// </summary>
        public int Compare(object x, object y)
        {
            // Check for the identical refrences of the two items in the ListViewItemCollection
            if (x == y)
            {
                // Identical references compare equal without casting, so only distinct items must
                // be ListViewItem instances.
                return 0;
            }
                ListViewItem a = (ListViewItem)x;
                ListViewItem b = (ListViewItem)y;

                // Throws if either row has fewer sub-items than Column + 1.
                int result = this._comparer.Compare(a.SubItems[Column].Text, b.SubItems[Column].Text);

                if (!Ascending)
                {
                    // Descending order simply inverts the sign, so equal texts stay equal.
                    result = -result;
                }

                return result;
        }
    }
}

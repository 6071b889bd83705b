/*
 * Orders option editors by name using an ordinal, case-insensitive comparison, so names differing
 * only in letter case compare as equal.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.Frame
{
    internal class OptionEditorComparer : System.Collections.Generic.IComparer<IOptionEditor>
    {
        public int Compare(IOptionEditor x, IOptionEditor y)
        {
            return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}

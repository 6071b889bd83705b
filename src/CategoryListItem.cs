/*
 * Wraps one option editor as a flat, read-only row of a single-column tree table, so the options
 * dialog can list editors as categories and keep the page control each one creates. The row has no
 * parent and no children, and only column 0 exists, yielding the editor's small icon and name.
 * Index lookups return -1, while child access, swapping and writes throw.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using System;
using System.Drawing;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Project;
using PELTELOR.ElreVia.Core;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ElreVia.MessageService;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.View;
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.Frame
{
    internal class CategoryListItem : ITreeTableNode
    {
        /// <summary>
        /// A null editor is rejected here because GetValue and the dialog read OptionEditor without
        /// checking it.
        /// </summary>
        public CategoryListItem(IOptionEditor optionEditor)
        {
            if (optionEditor == null)
            {
                throw new ArgumentNullException("optionEditor");
            }
            OptionEditor = optionEditor;
        }

        #region Properties
        public IOptionEditor OptionEditor { get; private set; }
        /// <summary>
        /// Null until the dialog first shows this category; DisplayItem then stores the editor's
        /// created page here so later selections reuse it and OK can save it.
        /// </summary>
        public Control Control { get; set; }
        #endregion

        #region ITreeTableNode Member
        public int ChildCount
        {

            get { return 0; }
        }

        public ITreeTableNode GetChild(int nIndex)
        {
            // Every index is out of range, since ChildCount is 0.
            throw new ArgumentOutOfRangeException("nIndex");
        }

        public int GetIndex(ITreeTableNode node)
        {            
            return -1;
        }

        public object GetValue(int nColumnIndex)
        {
            if (nColumnIndex != 0)
            {
                throw new ArgumentOutOfRangeException("nColumnIndex");
            }
            // Builds a new bitmap from the icon handle on each call and pairs it with the name for
            // the icon-label renderer of the model's only column.
            return new IconLabelTreeTableViewCellData(Bitmap.FromHicon(OptionEditor.SmallIcon.Handle), OptionEditor.Name);
        }

        public bool HasChildren
        {
            get { return false; }
        }

        public bool IsEditable(int nColumnIndex)
        {
            if (nColumnIndex != 0)
            {
                throw new ArgumentOutOfRangeException("nColumnIndex");
            }
            return false;
        }

        public ITreeTableNode Parent
        {
            get { return null; }
        }

        public void SetValue(int nColumnIndex, object value)
        {
            // Consistent with IsEditable returning false for the only column.
            throw new System.InvalidOperationException("This node is read-only.");    
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            throw new ArgumentOutOfRangeException("nIndex1");
        }
        #endregion
    }
}

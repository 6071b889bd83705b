/*
 * Builds the category list shown by the options dialog. It gathers the editors of the user and
 * machine option roots, sorts them together by name ignoring case, and adds one CategoryListItem
 * root node per editor allowed to show. An editor is left out when it reports itself invisible or
 * when the OEM customization holds a false flag keyed by its type guid. An exception while
 * checking or adding one editor is swallowed, so only that editor is missing.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.InfoObject;
using PELTELOR.ElreVia.MessageService;
using PELTELOR.ElreVia.Utilities;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ElreVia.Frame
{
    internal class CategoryListModel : AbstractTreeTableModel
    {
        public CategoryListModel()
        {
            // One column with an empty header; CategoryListItem answers only for column 0.
            UnderlyingModel.AddColumn(string.Empty, System.Windows.Forms.HorizontalAlignment.Left, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
            List<IOptionEditor> optionEditors = new List<IOptionEditor>();
            optionEditors.AddRange(APEnvironment.OptionStorage.GetEditors(OptionRoot.User));
            optionEditors.AddRange(APEnvironment.OptionStorage.GetEditors(OptionRoot.Machine));
            // Sorting after merging interleaves user and machine editors by name instead of
            // grouping them by root.
            optionEditors.Sort(new OptionEditorComparer());
            foreach (IOptionEditor optionEditor in optionEditors)
            {
                // The try covers each editor separately, so a failing editor does not stop the
                // loop.
                try {
                    IOptionEditor2 optionEditor2 = optionEditor as IOptionEditor2;
                    if (optionEditor2 != null && !optionEditor2.IsVisible())
                        continue;
                    // The flag is read only when present: a missing key or a true value leaves the
                    // editor shown.
                    if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", String.Format("DisplayOptionEditor_{0}", TypeGuidAttribute.FromObject(optionEditor).Guid)))
                    {
                        if (APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", String.Format("DisplayOptionEditor_{0}", TypeGuidAttribute.FromObject(optionEditor).Guid)) == false)
                            continue;
                    }
                    CategoryListItem item = new CategoryListItem(optionEditor);
                    UnderlyingModel.AddRootNode(item);
                }

                catch {
                }
            }
        }
    }
}

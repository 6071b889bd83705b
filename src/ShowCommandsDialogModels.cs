/*
 * Supplies the two table models for the commands dialog. A base model defines the shared columns,
 * and each subclass adds one root node per entry from the engine's command-line manager, switches
 * from Switches and options from Options. The options model also inserts a DefaultValue column
 * before Description.
 */
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Controls.Controls;


namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// Base model shared by both tables.
    /// </summary>
    internal class DescriptionsBaseTreeTableModel : AbstractTreeTableModel
    {
        /// <summary>
        /// Columns are added in this order, giving Name 0, Unique 1, Mandatory 2, AliasFor 3 and
        /// Description 4; the options model's insert at index 4 depends on these positions.
        /// </summary>
        internal DescriptionsBaseTreeTableModel()
        {
            UnderlyingModel.AddColumn("Name",
               HorizontalAlignment.Left,
               LabelTreeTableViewRenderer.NormalString,
               TextBoxTreeTableViewEditor.TextBox,
               false);

            // Unique and Mandatory are shown as check boxes, while the other columns show plain
            // strings.
            UnderlyingModel.AddColumn("Unique",
               HorizontalAlignment.Left,
               CheckBoxTreeTableViewRenderer.CheckBox,
               TextBoxTreeTableViewEditor.TextBox,
               false);

            UnderlyingModel.AddColumn("Mandatory",
               HorizontalAlignment.Left,
               CheckBoxTreeTableViewRenderer.CheckBox,
               TextBoxTreeTableViewEditor.TextBox,
               false);

            UnderlyingModel.AddColumn("AliasFor",
               HorizontalAlignment.Left,
               LabelTreeTableViewRenderer.NormalString,
               TextBoxTreeTableViewEditor.TextBox,
               false);

            UnderlyingModel.AddColumn("Description",
               HorizontalAlignment.Left,
               LabelTreeTableViewRenderer.NormalString,
               TextBoxTreeTableViewEditor.TextBox,
               false);
        }
    }

    /// <summary>
    /// Model for switches table. 
    /// Inherits all properties and behaviour from DescriptionsBaseTreeTableModel
    /// </summary>
    internal class SwitchesTreeTableModel : DescriptionsBaseTreeTableModel
    {
        internal SwitchesTreeTableModel()
        {
            // Each switch becomes a flat root node with no children, so an empty Switches
            // collection leaves only the column headers. The node takes description before
            // mandatory and unique, which is not the column order.
            foreach (ICommandLineSwitchDescription switchDesc in APEnvironment.Engine.CommandLineManager.Switches)
            {
                UnderlyingModel.AddRootNode
                (
                    new SwitchTreeTableNode(switchDesc.CmdName, 
                        switchDesc.CmdDescription, 
                        switchDesc.Mandatory, 
                        switchDesc.Unique, 
                        switchDesc.AliasFor)
                );
            }
        }
    }

    /// <summary>
    /// Model for options table. Includes base 
    /// class properties 
    /// Inherits all properties and behaviour from DescriptionsBaseTreeTableModel
    /// It adds a default value column to base table
    /// </summary>
    internal class OptionsTreeTableModel : DescriptionsBaseTreeTableModel
    {
        internal OptionsTreeTableModel()
        {
            // Inserting at index 4 places DefaultValue between AliasFor and Description and moves
            // Description to index 5.
            UnderlyingModel.InsertColumn(4, "DefaultValue",
               HorizontalAlignment.Left,
               LabelTreeTableViewRenderer.NormalString,
               TextBoxTreeTableViewEditor.TextBox,
               false);
            // Filled the same flat way as the switches model, with DefaultValue passed last to
            // each node.
            foreach (ICommandLineOptionDescription optDesc in APEnvironment.Engine.CommandLineManager.Options)
            {
                UnderlyingModel.AddRootNode
                (
                    new OptionTreeTableNode(optDesc.CmdName, 
                        optDesc.CmdDescription, 
                        optDesc.Mandatory, 
                        optDesc.Unique, 
                        optDesc.AliasFor, 
                        optDesc.DefaultValue)
                );
            }
        }
    }
}

/*
 * A help-category command that opens a dialog listing the available system commands. It is always
 * enabled, has no icons, and is offered only outside context menus; running it shows
 * ShowCommandsDialog modally without reading any arguments.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Interfaces;
using PELTELOR.ElreVia.Core.Reporting;
using System.Drawing;

namespace PELTELOR.ElreVia.Frame
{
    [TypeGuid("10BAC8F5-2AD9-4EBB-B525-93003B1A4F40")]    
    public class CommandLineOverviewCommand : IStandardCommand
    {
        #region IStandardCommand Members

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        public Guid Category
        {
            get { return HelpCommandCategory.Guid; }
        }

        #endregion

        #region ICommand Members

        public string Name
        {
            get { return Strings.CommandLineOverviewCommand_Name_Show_all_commands; }
        }

        public string Description
        {
            get { return Strings.CommandLineOverviewCommand_Description_Shows_all_available_system_commands; }
        }

        #endregion

        #region IStandardCommand Members

        public string ToolTipText
        {
            get
            {
                return Strings.CommandLineOverviewCommand_Description_Shows_all_available_system_commands;
            }
        }

        public Icon SmallIcon
        {
            get { return null; }
        }

        public Icon LargeIcon
        {
            get { return null; }
        }

        public bool Enabled
        {
            get { return true; }
        }

        public bool IsVisible(bool bContextMenu)
        {
            // The negation hides the command from context menus and leaves it visible everywhere
            // else.
            return (!bContextMenu);
        }

        #endregion

        #region ICommand Members

        public string[] BatchCommand
        {
            get { return null; }
        }

        /// <summary>
        /// The arguments array is never read, so any value, including null or an empty array, leads
        /// to the same dialog.
        /// </summary>
        public void ExecuteBatch(string[] arguments)
        {
            ShowCommandsDialog dlg = new ShowCommandsDialog();
            // No owner window is passed to ShowDialog here.
            dlg.ShowDialog();
        }

        public string[] CreateBatchArguments()
        {
            // This returns one empty-string argument rather than an empty array, which makes no
            // difference because ExecuteBatch ignores its arguments.
            return new string[] { "" };
        }

        #endregion
    }
}

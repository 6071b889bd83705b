#region using directives

using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.BrowserServices;
using PELTELOR.ElreVia.Utilities;

#endregion

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// IMenuItemVisitor implementation that iterates all commands in the MenuStructure and
    /// calls ICommand.AddedToUI respectively ICommand.RemovedFromUI.
    /// </summary>
    class UIChangedVisitor : IMenuItemVisitor
    {
        /// <summary>
        /// When true, commands are told they joined the UI. When false, they are told they left it.
        /// </summary>
        private readonly bool _bAddedToUI;

        /// <summary>
        /// Creates new UIChangedVisitor.
        /// </summary>
        /// <param name="bAddedToUI">
        /// If true, AddedToUI() is called. Otherwise RemovedFromUI() is called on all commands.
        /// </param>
        public UIChangedVisitor(bool bAddedToUI)
        {
            _bAddedToUI = bAddedToUI;
        }

        #region IMenuItemVisitor members
        public void Visit(MenuStructure item)
        {
            foreach (MenuItem mi in item.Items) mi.Accept(this);
        }

        public void Visit(PopupMenuItem item)
        {
            // The visitor recurses into popups so that commands nested at any depth are notified.
            // Separators and slots are skipped.
            foreach (MenuItem i in item.Items) i.Accept(this);
        }

        public void Visit(CommandMenuItem item)
        {
            // Every exception is swallowed, so one failing command does not stop the walk over the
            // rest of the menu.
            try
            {
                ICommand cmd = APEnvironment.Engine.CommandManager.GetCommand(item.CommandGuid);
                if (cmd != null)
                {
                    if (_bAddedToUI)
                    {
                        // A manager that implements ICommandManager3 is notified by GUID in place
                        // of the command. Otherwise the command itself is called.
                        ICommandManager3 commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
                        if (commandManager3 != null)
                            commandManager3.CommandAddedToUI(item.CommandGuid);
                        else
                            cmd.AddedToUI();
                    }
                    else
                    {
                        ICommandManager3 commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
                        if (commandManager3 != null)
                            commandManager3.CommandRemovedFromUI(item.CommandGuid);
                        else
                            cmd.RemovedFromUI();
                    }
                }
                
            }
            catch
            {
                // don't care
            }
        }
        
        /// <summary>
        /// void
        /// </summary>
        /// <param name="item"></param>
        public void Visit(SlotMenuItem item)
        {
            // nothing to do, fx-owned menus have no meaning
        }

        public void Visit(SeparatorMenuItem item)
        {
        }
        #endregion
    }
}

/*
 * Two commands that move the splitter of the active view when that view implements
 * IViewHasMovableSplitter. AbstractTogglePaneCommand supplies the shared parts: the Window
 * category, a tooltip equal to Name, no icons, always enabled, and visibility only outside context
 * menus while the active view has a movable splitter. ExecuteBatch checks the arguments and the
 * frame, then calls the subclass's DoIt. ToggleFirstPaneCommand alternates the splitter between
 * Left and Center, and ToggleSecondPaneCommand between Right and Center. Each one jumps from the
 * opposite side straight to its own side.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Interfaces;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Reporting;
using PELTELOR.ElreVia.Core.Views;
using System.Drawing;

namespace PELTELOR.ElreVia.Frame
{
    public abstract class AbstractTogglePaneCommand : IStandardCommand
    {
        #region ICommand Members

        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract string[] BatchCommand { get; }
        /// <summary>
        /// DoIt is the subclass hook and is reached only through ExecuteBatch, after all of its
        /// checks pass.
        /// </summary>
        protected abstract void DoIt();

        /// <summary>
        /// An empty argument list matches ExecuteBatch, which rejects any argument at all.
        /// </summary>
        public string[] CreateBatchArguments()
        {
            return new string[] { };
        }

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }
        #endregion


        #region IStandardCommand Members

        public Guid Category
        {
            get { return WindowCommandCategory.Guid; }
        }

        public string ToolTipText
        {
            get
            {
                // The tooltip follows whatever Name the subclass returns.
                return Name;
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
        #endregion

        #region IStandardCommand Members

        public bool Enabled
        {
            get { return true; }
        }

        public bool IsVisible(bool bContextMenu)
        {
            if (bContextMenu)
                return false;

            // Visibility tracks the active view, so the command appears only while a view with a
            // movable splitter is active.
            return (APEnvironment.Engine.Frame.ActiveView is IViewHasMovableSplitter);
        }

        public void ExecuteBatch(string[] arguments)
        {
            // A null array is rejected outright, and only an empty array is accepted.
            if (arguments == null)
                throw new ArgumentNullException("arguments");

            // For example, a single argument throws BatchTooManyArgumentsException with count 1
            // and allowed count 0.
            if (arguments.Length > 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

            // Without a frame there is no active view to act on, so the command reports itself as
            // interactive-only.
            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            DoIt();
        }

        #endregion
    }

    #region CLASS ToggleFirstPaneCommand
    [TypeGuid("{EDC5891D-22C6-460F-9D58-6F7D30D5F928}")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_toggle_first_pane.htm")]
    public class ToggleFirstPaneCommand : AbstractTogglePaneCommand
    {
        public override string Name
        {
            get { return Strings.ToggleFirstPaneCommandName; }
        }

        public override string Description
        {
            get { return Strings.ToggleFirstPaneCommandDescription; }
        }

        private static readonly string[] BATCH_COMMAND = new string[] { "frame", "togglefirstpane" };
        public override string[] BatchCommand
        {
            get { return BATCH_COMMAND; }
        }

        #region IStandardCommand Members
        /// <summary>
        /// This toggles toward the first pane: Center or Right moves to Left, and Left moves back
        /// to Center. Pressing it twice from Right therefore ends at Center, not Right.
        /// </summary>
        protected override void DoIt()
        {
            IViewHasMovableSplitter view = APEnvironment.Engine.Frame.ActiveView as IViewHasMovableSplitter;
            // If the active view has no movable splitter, nothing changes.
            if (view != null)
            {
                MovableSplitterPosition backupMovableSplitterPosition = view.MovableSplitterPosition;
                switch (backupMovableSplitterPosition)
                {
                    case MovableSplitterPosition.Center:
                    case MovableSplitterPosition.Right:
                        view.MovableSplitterPosition = MovableSplitterPosition.Left;
                        break;
                    case MovableSplitterPosition.Left:
                        view.MovableSplitterPosition = MovableSplitterPosition.Center;
                        break;
                    // Any other position value is left unchanged.
                    default:
                        break;
                }
            }
        }
        #endregion
    }
    #endregion

    #region CLASS ToggleSecondPaneCommand
    [TypeGuid("{A43EBCFC-17A2-40C1-82B5-0CFEEC258F4E}")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_toggle_second_pane.htm")]
    public class ToggleSecondPaneCommand : AbstractTogglePaneCommand
    {
        public override string Name
        {
            get { return Strings.ToggleSecondPaneCommandName; }
        }

        public override string Description
        {
            get { return Strings.ToggleSecondPaneCommandDescription; }
        }

        private static readonly string[] BATCH_COMMAND = new string[] { "frame", "togglesecondpane" };
        public override string[] BatchCommand
        {
            get { return BATCH_COMMAND; }
        }

        #region IStandardCommand Members
        /// <summary>
        /// This mirrors ToggleFirstPaneCommand: Left or Center moves to Right, and Right moves back
        /// to Center. Pressing it twice from Left therefore ends at Center.
        /// </summary>
        protected override void DoIt()
        {
            IViewHasMovableSplitter view = APEnvironment.Engine.Frame.ActiveView as IViewHasMovableSplitter;
            if (view != null)
            {
                // Despite its name, the position read here is used only to choose the new one and
                // is never written back.
                MovableSplitterPosition backupMovableSplitterPosition = view.MovableSplitterPosition;
                switch (backupMovableSplitterPosition)
                {
                    case MovableSplitterPosition.Left:
                    case MovableSplitterPosition.Center:
                        view.MovableSplitterPosition = MovableSplitterPosition.Right;
                        break;
                    case MovableSplitterPosition.Right:
                        view.MovableSplitterPosition = MovableSplitterPosition.Center;
                        break;
                    // Any other position value is left unchanged.
                    default:
                        break;
                }
            }
        }
        #endregion
    }
    #endregion
}

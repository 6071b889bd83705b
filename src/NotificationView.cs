/*
 * A dockable view that implements IView by returning a fixed caption, description, icon and set of
 * docking settings. Its visible content is a WPF NotificationViewWpf hosted in an ElementHost. The
 * designer code also creates an owner-drawn list box with selection turned off, which the
 * constructor leaves as it is. Standard commands are never offered and never handled.
 */
using PELTELOR.ElreVia.Displays;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Engine;
using PELTELOR.ElreVia.Core.Engine.Parser;
using PELTELOR.ElreVia.Core.Help;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Projects;
using PELTELOR.ElreVia.Core.Views;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace PELTELOR.ElreVia.Frame
{
    [AssociatedOnlineHelpTopicAttribute("")]
    public class NotificationView : UserControl, IView
    {
        /// <summary>
        /// Built once per type from an embedded PNG by converting the bitmap to an icon handle, and
        /// shared by every instance.
        /// </summary>
        private static readonly Icon ICON = Icon.FromHandle(APEnvironment.Engine.ResourceManager.GetBitmap(typeof(NotificationView), "PELTELOR.ElreVia.Frame.Resources.Flag_16x.png").GetHicon());

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox _listBox;
        private System.Windows.Forms.Integration.ElementHost _elementHost;

        public NotificationView()
        {
            InitializeComponent();
            
            // Set after InitializeComponent, because the designer code sets Child to null.
            this._elementHost.Child = new NotificationViewWpf();
        }

        #region IView Members

        public string Caption
        {
            get
            {
                return Strings.NC_Caption;
            }
        }

        public Control Control
        {
            get
            {
                return this;
            }
        }

        public DockingPosition DefaultDockingPosition
        {
            get
            {
                return DockingPosition.BottomDocked;
            }
        }

        public string Description
        {
            get
            {
                return Strings.NC_Description;
            }
        }

        public Icon LargeIcon
        {
            get
            {
                // The 16 px small icon also serves as the large icon.
                return SmallIcon;
            }
        }

        public Control[] Panes
        {
            get
            {
                // Null means the view supplies no extra panes.
                return null;
            }
        }

        public DockingPosition PossibleDockingPositions
        {
            get
            {
                // Any side but the top, or floating; BottomDocked is the default above.
                return DockingPosition.LeftDocked | DockingPosition.RightDocked | DockingPosition.BottomDocked | DockingPosition.Floating;
            }
        }

        public Icon SmallIcon
        {
            get
            {
                return ICON;
            }
        }

        #endregion

        #region IStandardCommandTarget Members

        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            // Returns false for every command, which is why ExecuteStandardCommand below does
            // nothing.
            return false;
        }

        public void ExecuteStandardCommand(Guid commandGuid)
        {
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotificationView));
            this._listBox = new System.Windows.Forms.ListBox();
            this._elementHost = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // _listBox
            // 
            resources.ApplyResources(this._listBox, "_listBox");
            this._listBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this._listBox.FormattingEnabled = true;
            this._listBox.Name = "_listBox";
            this._listBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            // 
            // _elementHost
            // 
            resources.ApplyResources(this._elementHost, "_elementHost");
            this._elementHost.Name = "_elementHost";
            this._elementHost.Child = null;
            // 
            // NotificationView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._elementHost);
            this.Controls.Add(this._listBox);
            this.Name = "NotificationView";
            this.ResumeLayout(false);

        }

        #endregion
    }
}

/*
 * A factory registered under a fixed type Guid that describes the notification view with the same
 * caption, description and icon as the view itself. Each Create call returns a new
 * NotificationView.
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
using PELTELOR.ElreVia.Core.Projects;
using PELTELOR.ElreVia.Core.Views;
using System.Drawing;

namespace PELTELOR.ElreVia.Frame
{
    [TypeGuidAttribute("{3E517E38-926F-4D87-9051-4A5A37635777}")]
    public class NotificationViewFactory : IViewFactory
    {
        /// <summary>
        /// Builds its own Icon from the same embedded bitmap that NotificationView uses, so the two
        /// classes hold separate Icon objects.
        /// </summary>
        private static readonly Icon ICON = Icon.FromHandle(APEnvironment.Engine.ResourceManager.GetBitmap(typeof(NotificationView), "PELTELOR.ElreVia.Frame.Resources.Flag_16x.png").GetHicon());

        #region IViewFactory Members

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
                return SmallIcon;
            }
        }

        public string Name
        {
            get
            {
                return Strings.NC_Caption;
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

        #region IComponentFactory Members

        public IView Create()
        {
            // A fresh view on every call; the factory keeps no reference to it.
            return new NotificationView();
        }

        #endregion
    }
}

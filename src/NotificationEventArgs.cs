/*
 * Event arguments that carry one Notification, set in the constructor and read-only to other
 * classes afterwards.
 */
using Newtonsoft.Json;
using System;

namespace PELTELOR.ElreVia.Frame
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(Notification notification)
        {
            Notification = notification;
        }
        public Notification Notification { get; private set; }
    }
}

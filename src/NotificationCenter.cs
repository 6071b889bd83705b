using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// The news centre. It retrieves the notification feed, a JSON array of
    /// <see cref="Notification"/>, from the address in the OEM customization value
    /// Frame/NotificationFeedUri. Without that value it is disabled and fetches nothing.
    /// The feed is fetched in the background on the first request for notifications and again
    /// once <see cref="RETRIEVE_INTERVAL"/> has passed; events are raised on the thread that
    /// requested the notifications.
    /// </summary>
    [TypeGuid("{57934A32-249F-4462-A3C4-54C235575F3E}")]
    public class NotificationCenter
    {
        private static readonly TimeSpan RETRIEVE_INTERVAL = TimeSpan.FromHours(1);

        public NotificationCenter()
        {
        }

        /// <summary>
        /// True when a feed address is configured.
        /// </summary>
        public bool Enabled
        {
            get { return FeedUri != null; }
        }

        public NotificationCenterState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Raised when <see cref="State"/> changes.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Raised for each notification that a retrieval adds.
        /// </summary>
        public event EventHandler<NotificationEventArgs> NotificationAdded;

        /// <summary>
        /// Raised when a notification is marked read or unread.
        /// </summary>
        public event EventHandler<NotificationEventArgs> NotificationChanged;

        /// <summary>
        /// The known notifications, newest first. Starts a retrieval when one is due.
        /// </summary>
        public IEnumerable<Notification> GetNotifications()
        {
            if (Enabled && _state != NotificationCenterState.Retrieving && DateTime.UtcNow - _lastRetrieval >= RETRIEVE_INTERVAL)
                Retrieve();
            return _notifications.ToArray();
        }

        public void MarkAsRead(Notification notification)
        {
            SetRead(notification, true);
        }

        public void MarkAsUnread(Notification notification)
        {
            SetRead(notification, false);
        }

        private void SetRead(Notification notification, bool bRead)
        {
            if (notification == null)
                throw new ArgumentNullException("notification");
            if (notification.Read == bRead)
                return;

            notification.Read = bRead;
            if (notification.id != null)
            {
                if (bRead)
                    _readIds.Add(notification.id);
                else
                    _readIds.Remove(notification.id);
            }
            NotificationChanged?.Invoke(this, new NotificationEventArgs(notification));
        }

        /// <summary>
        /// Downloads and parses the feed on a worker thread and merges the result on the calling
        /// thread's synchronization context (or the worker when there is none).
        /// </summary>
        private void Retrieve()
        {
            Uri uri = FeedUri;
            _lastRetrieval = DateTime.UtcNow;
            SetState(NotificationCenterState.Retrieving);

            SynchronizationContext context = SynchronizationContext.Current;
            Task.Run(() =>
            {
                List<Notification> retrieved = null;
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.Encoding = Encoding.UTF8;
                        retrieved = JsonConvert.DeserializeObject<List<Notification>>(client.DownloadString(uri));
                    }
                }
                catch (Exception)
                {
                    retrieved = null;
                }

                if (context != null)
                    context.Post(_ => Merge(retrieved), null);
                else
                    Merge(retrieved);
            });
        }

        /// <summary>
        /// A null list means the retrieval failed. Entries with a known id keep their read state.
        /// </summary>
        private void Merge(List<Notification> retrieved)
        {
            if (retrieved == null)
            {
                SetState(NotificationCenterState.IdleError);
                return;
            }

            List<Notification> added = new List<Notification>();
            List<Notification> merged = new List<Notification>();
            foreach (Notification n in retrieved.Where(n => n != null))
            {
                n.Read = n.id != null && _readIds.Contains(n.id);
                if (n.id == null || !_notifications.Any(old => old.id == n.id))
                    added.Add(n);
                merged.Add(n);
            }
            _notifications = merged.OrderByDescending(n => n.date).ToList();

            SetState(NotificationCenterState.IdleSuccess);
            foreach (Notification n in added)
                NotificationAdded?.Invoke(this, new NotificationEventArgs(n));
        }

        private void SetState(NotificationCenterState state)
        {
            if (_state == state)
                return;
            _state = state;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The configured feed address, or null when none is set or it is not an absolute URI.
        /// </summary>
        private static Uri FeedUri
        {
            get
            {
                var oem = APEnvironment.Engine.OEMCustomization;
                if (oem == null || !oem.HasValue("Frame", "NotificationFeedUri"))
                    return null;

                Uri uri;
                string stUri = oem.GetStringValue("Frame", "NotificationFeedUri");
                return Uri.TryCreate(stUri, UriKind.Absolute, out uri) ? uri : null;
            }
        }

        private NotificationCenterState _state = NotificationCenterState.IdleSuccess;
        private DateTime _lastRetrieval = DateTime.MinValue;
        private List<Notification> _notifications = new List<Notification>();
        private readonly HashSet<string> _readIds = new HashSet<string>();
    }
}

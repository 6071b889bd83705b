/*
 * Shows the notification center as a scrollable stack of text lines and entries, built entirely in
 * code. While the control is loaded it listens to the center's state, added and changed events,
 * and every such event queues a full rebuild of the panel rather than an incremental update. A
 * rebuild reads the notifications through GetNotifications, so opening or refreshing the view is
 * what triggers a feed retrieval once the interval has passed.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// WPF content of the <see cref="NotificationView"/>, built in code: the retrieval state, the
    /// unread notifications, then the read ones under "Earlier News". Each entry offers
    /// "Learn more..." when it has a link and a button to mark it read or unread.
    /// </summary>
    public class NotificationViewWpf : UserControl
    {
        public NotificationViewWpf()
        {
            // The center is fetched once, so the same instance is both subscribed and
            // unsubscribed.
            _center = APEnvironment.NotificationCenter;
            Content = new ScrollViewer { Content = _panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Subscribing here rather than in the constructor, paired with OnUnloaded, means the
        /// center holds no reference to an unloaded view, and a reload subscribes again exactly
        /// once.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _center.StateChanged += OnCenterChanged;
            _center.NotificationAdded += OnCenterChanged;
            _center.NotificationChanged += OnCenterChanged;
            Rebuild();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _center.StateChanged -= OnCenterChanged;
            _center.NotificationAdded -= OnCenterChanged;
            _center.NotificationChanged -= OnCenterChanged;
        }

        private void OnCenterChanged(object sender, EventArgs e)
        {
            // Merge raises events on the worker thread when no synchronization context was
            // captured; BeginInvoke moves the rebuild onto the UI thread and also defers it past
            // the raising call.
            Dispatcher.BeginInvoke(new Action(Rebuild));
        }

        private void Rebuild()
        {
            _panel.Children.Clear();
            // This call may start a retrieval, which switches State to Retrieving before
            // returning, so the check below already sees it; the StateChanged it raises queues one
            // more rebuild.
            Notification[] notifications = _center.GetNotifications().ToArray();

            // Only one status line appears; the empty-list text is shown only after a successful
            // idle state, and says nothing is available when no feed address is configured.
            if (_center.State == NotificationCenterState.Retrieving)
                AddLine(Strings.NC_Retrieving, FontWeights.Normal);
            else if (_center.State == NotificationCenterState.IdleError)
                AddLine(Strings.NC_IdleError, FontWeights.Normal);
            else if (notifications.Length == 0)
                AddLine(_center.Enabled ? Strings.NC_IdleSuccess : Strings.NC_NoNotificationsAvailable, FontWeights.Normal);

            // Unread entries keep the center's newest-first order and come before the Earlier News
            // heading.
            foreach (Notification n in notifications.Where(n => !n.Read))
                AddNotification(n);

            if (notifications.Any(n => n.Read))
            {
                AddLine(Strings.NC_EarlierNotifications, FontWeights.Bold);
                foreach (Notification n in notifications.Where(n => n.Read))
                    AddNotification(n);
            }
        }

        private void AddLine(string stText, FontWeight weight)
        {
            _panel.Children.Add(new TextBlock { Text = stText, FontWeight = weight, Margin = new Thickness(4) });
        }

        private void AddNotification(Notification n)
        {
            StackPanel entry = new StackPanel { Margin = new Thickness(4, 4, 4, 8) };
            // Header is the short date in the current culture, plus the channel's display name
            // when set, e.g. a date followed by " - " and the name.
            string stHeader = n.date.ToString("d", CultureInfo.CurrentCulture);
            if (n.channel != null && !string.IsNullOrEmpty(n.channel.display_name))
                stHeader += " - " + n.channel.display_name;
            entry.Children.Add(new TextBlock { Text = stHeader });
            entry.Children.Add(new TextBlock
            {
                Text = n.GetText(CultureInfo.CurrentUICulture),
                TextWrapping = TextWrapping.Wrap,
                FontWeight = n.Read ? FontWeights.Normal : FontWeights.Bold
            });

            WrapPanel buttons = new WrapPanel();
            if (!string.IsNullOrEmpty(n.link))
            {
                // Copied to a local so the command opens the link captured at build time.
                string stLink = n.link;
                buttons.Children.Add(new Button
                {
                    Content = Strings.NC_LearnMore,
                    Margin = new Thickness(0, 2, 4, 0),
                    Command = new RelayCommand(() => Process.Start(stLink))
                });
            }
            // Marking raises NotificationChanged, whose rebuild moves the entry to the other
            // section and flips this button's caption.
            buttons.Children.Add(new Button
            {
                Content = n.Read ? Strings.NC_MarkAsUnread : Strings.NC_MarkAsRead,
                Margin = new Thickness(0, 2, 4, 0),
                Command = n.Read ? new RelayCommand(() => _center.MarkAsUnread(n)) : new RelayCommand(() => _center.MarkAsRead(n))
            });
            entry.Children.Add(buttons);

            _panel.Children.Add(entry);
        }

        private readonly NotificationCenter _center;
        private readonly StackPanel _panel = new StackPanel();
    }
}

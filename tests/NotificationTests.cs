/*
 * Checks the notification centre and its menu-bar indicator against a local JSON feed, whose
 * address goes into the OEM value NotificationFeedUri before Start. Reflection reads private
 * members: the indicator item on MainForm and the static flag bitmaps on MenuHandler. PumpUntil
 * alternates DoEvents with the frame's idle handler until a condition holds, since that idle work
 * refreshes the indicator. The second test covers the disabled centre with no address or a
 * relative one, and the error state after reading broken JSON.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	public class NotificationTests
	{
		/// <summary>
		/// The notification view factory must be registered under this GUID; the check compares it
		/// by value with the factory list.
		/// </summary>
		static readonly Guid NOTIFICATION_VIEW_FACTORY = new Guid("{3E517E38-926F-4D87-9051-4A5A37635777}");

		/// <summary>The local feed that stands in for the news server (stubs/NewsFeed, copied beside the tests).</summary>
		internal static string FeedUri => new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NewsFeed", "news.json")).AbsoluteUri;

		static ToolStripMenuItem Indicator(MainForm frame)
		{
			// Reads a private instance field; if the field were renamed, GetField would return
			// null and the GetValue call would throw.
			return (ToolStripMenuItem)typeof(MainForm).GetField("_notificationIndicator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frame);
		}

		static object Flag(string stName)
		{
			// Static fields take null as the target.
			return typeof(MenuHandler).GetField(stName, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		/// <summary>
		/// Runs the message loop and the frame's idle work (DoEvents raises no Application.Idle under Mono) until the
		/// condition holds; the menu refreshes at most every 250 ms.
		/// </summary>
		internal static void PumpUntil(MainForm frame, Func<bool> condition)
		{
			// Fails with "condition not reached" after 20 seconds.
			DateTime deadline = DateTime.Now.AddSeconds(20);
			while (!condition() && DateTime.Now < deadline)
			{
				Application.DoEvents();
				frame.RaiseApplicationIdle();
				Thread.Sleep(20);
			}
			Assert.True(condition(), "condition not reached");
		}

		[Fact]
		public void IndicatorShowsTheUnreadCountOfTheFeedAndTheViewFactoryIsRegistered()
		{
			using (var host = new FrameHost())
			{
				host.Engine.OEMCustomization.SetValue("Frame", "NotificationFeedUri", FeedUri);
				MainForm frame = host.Start();
				ToolStripMenuItem indicator = Indicator(frame);

				// The local feed has three unread items, so the indicator shows 3 and the red
				// flag.
				PumpUntil(frame, () => indicator.Text == "3");
				Assert.True(indicator.Visible);
				Assert.Same(Flag("BITMAP_FLAG_RED"), indicator.Image);
				Assert.Equal(ToolStripItemAlignment.Right, indicator.Alignment);
				Assert.Contains(indicator, frame.MainMenuStrip.Items.Cast<ToolStripItem>());

				Notification[] news = APEnvironment.NotificationCenter.GetNotifications().ToArray();
				// The ids come highest number first.
				Assert.Equal(new[] { "news-3", "news-2", "news-1" }, news.Select(n => n.id));
				APEnvironment.NotificationCenter.MarkAsRead(news[0]);
				PumpUntil(frame, () => indicator.Text == "2");
				foreach (Notification n in news)
					APEnvironment.NotificationCenter.MarkAsRead(n);
				// With no unread items, the text is empty and the plain flag replaces the red one.
				PumpUntil(frame, () => indicator.Text == "");
				Assert.Same(Flag("BITMAP_FLAG"), indicator.Image);

				// Clicking the flag opens the view of this factory (a WPF view: not opened under Mono).
				Assert.Contains(NOTIFICATION_VIEW_FACTORY, host.Engine.Frame.ViewFactoryManager.ViewFactories);
				Assert.IsType<NotificationViewFactory>(host.Engine.Frame.ViewFactoryManager.GetViewFactory(NOTIFICATION_VIEW_FACTORY));
			}
		}

		[Fact]
		public void WithoutAnAddressTheCentreIsDisabledAndABrokenFeedIsAnError()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Assert.False(APEnvironment.NotificationCenter.Enabled);
				Assert.Empty(APEnvironment.NotificationCenter.GetNotifications());
				Assert.Equal(NotificationCenterState.IdleSuccess, APEnvironment.NotificationCenter.State);
				// Waits past the 250 ms refresh interval before a single idle pass, so the hidden
				// indicator reflects the current state.
				Thread.Sleep(300);
				frame.RaiseApplicationIdle();
				Assert.False(Indicator(frame).Visible);

				// An address that is no absolute URI counts as none.
				host.Engine.OEMCustomization.SetValue("Frame", "NotificationFeedUri", "news.json");
				// A relative path isn't an absolute URI, so the centre stays disabled.
				Assert.False(APEnvironment.NotificationCenter.Enabled);

			}
			using (var host = new FrameHost())
			{
				string stBroken = Path.Combine(host.Root, "broken.json");
				File.WriteAllText(stBroken, "{ no json");
				host.Engine.OEMCustomization.SetValue("Frame", "NotificationFeedUri", new Uri(stBroken).AbsoluteUri);
				MainForm frame = host.Start();
				ToolStripMenuItem indicator = Indicator(frame);
				// Waits for the failed read to reach the error state and for the indicator to
				// appear.
				PumpUntil(frame, () => APEnvironment.NotificationCenter.State == NotificationCenterState.IdleError && indicator.Visible);
				Assert.Equal("", indicator.Text);
				Assert.Empty(APEnvironment.NotificationCenter.GetNotifications());
				// MarkAsRead refuses null with ArgumentNullException.
				Assert.Throws<ArgumentNullException>(() => APEnvironment.NotificationCenter.MarkAsRead(null));
			}
		}
	}
}

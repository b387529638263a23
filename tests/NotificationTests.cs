/*
 * Tests the notification flow: pulling from the local content server, turning notifications off,
 * the history list and its row menu, the details page, the age converter and the HTML check. Save
 * writes a NotificationReceived straight into App.Database with a fresh RequestId, so rows from
 * different tests never collide. Tests that change the preferences or the server's notifications
 * file copy them first and put them back in finally, because all classes in the "app" collection
 * share one app, database and preference file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.StandIn;
using Newtonsoft.Json;
using RalleNix.Helpers;
using RalleNix.Models;
using RalleNix.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace RalleNix.Tests
{
    [Collection("app")]
    public class NotificationTests
    {
        readonly TheApp app;

        public NotificationTests(TheApp app)
        {
            this.app = app;
        }

        /// <summary>
        /// Received defaults to sent. IsHtml comes from the content, so rows with HTML take the
        /// app's HTML path.
        /// </summary>
        NotificationReceived Save(string title, DateTime sent, DateTime? received = null, bool read = false, string content = "Plain text.")
        {
            var row = new NotificationReceived
            {
                RequestId = Guid.NewGuid().ToString(), ChannelId = 2, Title = title, Content = content,
                IsHtml = Utilities.IsHtml(content), IsRead = read, Sent = sent, Received = received ?? sent
            };
            App.Database.SaveItemAsync(row).Wait();
            return row;
        }

        [Fact]
        public void PullStoresNewAlertsOnlyOncePlaysSoundAndShowsHistory()
        {
            // Copies the preferences so the finally block can put them back.
            var saved = TheApp.SavePreferences();
            // Keeps the server's file as it was, to write back once the test ends.
            var file = File.ReadAllText(app.NotificationsFile);
            var id = Guid.NewGuid().ToString();
            string alert = "Flood alert " + id, news = "Fair news " + id;
            // The last sync is set 10 minutes back, and the new entries are created 1 minute back,
            // so both fall inside the range the pull asks for.
            var baseline = DateTime.Now.AddMinutes(-10);
            try
            {
                // Subscribes to alerts only. The alert goes out on channel 2 and the news on
                // channel 6, and only the alert should be stored.
                Preferences.Set("alert", true);
                Preferences.Set("news", false);
                Preferences.Set("test", false);
                Preferences.Set("lastsync", baseline);
                app.Home();
                Save("Pull baseline " + id, DateTime.Now.AddDays(-1));
                app.Do("tap Notifications");
                // A local time with no zone, in the form the server file uses.
                var created = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm:ss");
                // Reads the file as untyped objects, so the new entries can be appended and the
                // whole list written back.
                var list = JsonConvert.DeserializeObject<List<object>>(file);
                // Anonymous objects named with the server's fields: Title, Content, RequestId,
                // Created and ChannelID.
                list.Add(new { Title = alert, Content = "Move to high ground.", RequestId = "a-" + id, Created = created, ChannelID = 2 });
                list.Add(new { Title = news, Content = "Fair opens.", RequestId = "n-" + id, Created = created, ChannelID = 6 });
                File.WriteAllText(app.NotificationsFile, JsonConvert.SerializeObject(list));

                var screen = app.Do("pull");

                // A stored new alert is expected to play a sound and open the history page.
                Assert.Contains("sound: ", screen);
                Assert.Contains("--- //tabs/home/notificationhistorypage", screen);
                Assert.Contains(alert, screen);
                // News is switched off, so the channel 6 entry is neither shown nor stored.
                Assert.DoesNotContain(news, screen);
                Assert.True(App.Database.NotificationExistsAsync("a-" + id).Result);
                Assert.False(App.Database.NotificationExistsAsync("n-" + id).Result);
                // A successful pull moves the stored last sync forward.
                Assert.True(Preferences.Get("lastsync", DateTime.MinValue) > baseline);

                // The server lists the alert again from the old baseline; the app must not store it twice.
                Preferences.Set("lastsync", baseline);
                screen = app.Do("pull");

                // Nothing new was stored, so no sound plays.
                Assert.DoesNotContain("sound: ", screen);
                Assert.Single(App.Database.GetItemsAsync().Result, n => n.RequestId == "a-" + id);

                // A failed fetch of the list keeps the baseline, so the next pass asks for the same
                // range again.
                var server = Constants.URL_MOBILE_CONTENT_SERVER;
                Preferences.Set("lastsync", baseline);
                // The added "down/" sends the fetch to a path the local server does not answer, so
                // the fetch fails.
                Constants.URL_MOBILE_CONTENT_SERVER = server + "down/";
                // The address is restored even if the pull throws.
                try { app.Do("pull"); } finally { Constants.URL_MOBILE_CONTENT_SERVER = server; }
                Assert.Equal(baseline, Preferences.Get("lastsync", DateTime.MinValue));
            }
            finally
            {
                File.WriteAllText(app.NotificationsFile, file);
                TheApp.RestorePreferences(saved);
            }
        }

        [Fact]
        public void SyncWithNotificationsOffClearsPreferencesAndUnregisters()
        {
            var saved = TheApp.SavePreferences();
            try
            {
                Preferences.Set("alert", true);
                Preferences.Set("news", true);
                Preferences.Set("lastsync", DateTime.Now.AddMinutes(-10));
                // A registration token must already be stored for the off step to unregister it.
                var token = Preferences.Get("token", string.Empty);
                Assert.NotEqual(string.Empty, token);

                // Turning notifications off is expected to print the hub's unregister line for
                // this token.
                Assert.Contains("hub: unregistered " + token, app.Do("notifications off"));
                // The default here is Now, so getting MinValue back proves the value was stored as
                // MinValue and not just removed.
                Assert.Equal(DateTime.MinValue, Preferences.Get("lastsync", DateTime.Now));
                Assert.False(Preferences.Get("alert", true));
                Assert.False(Preferences.Get("news", true));
                // The test flag must also end up false, although this test never set it.
                Assert.False(Preferences.Get("test", true));
            }
            finally
            {
                // Notifications are turned back on before the saved preferences are restored.
                app.Do("notifications on");
                TheApp.RestorePreferences(saved);
            }
        }

        [Fact]
        public void HistoryListsNewestFirstWithUnreadIconAndAgeThenEmptyText()
        {
            var id = Guid.NewGuid().ToString();
            Save("Older read " + id, DateTime.Now.AddDays(-3), read: true);
            // Sent an hour ago but received 5 minutes ago. The row must read "5 minutes ago", so
            // the age is taken from Received.
            Save("Newer unread " + id, DateTime.Now.AddHours(-1), DateTime.Now.AddMinutes(-5));
            app.Home();

            var screen = app.Do("tap Notifications");

            Assert.Contains("row: image RalleNix.Assets.Images.unread.png | Newer unread " + id + " | 5 minutes ago", screen);
            Assert.Contains("row: Older read " + id + " | 3 days ago", screen);
            // The newer row must come first in the screen text.
            Assert.True(screen.IndexOf("Newer unread " + id) < screen.IndexOf("Older read " + id));
            Assert.DoesNotContain("There are no notifications to display.", screen);

            // Removes every row so the history page has nothing to list.
            foreach (var row in App.Database.GetItemsAsync().Result)
                App.Database.DeleteItemAsync(row).Wait();
            app.Home();
            screen = app.Do("tap Notifications");

            Assert.Contains("There are no notifications to display.", screen);
            Assert.DoesNotContain("row: ", screen);
        }

        [Fact]
        public void DeleteHidesRowKeptAsDeletedAndMarkUnreadBringsBackIcon()
        {
            var id = Guid.NewGuid().ToString();
            var read = Save("Read row " + id, DateTime.Now.AddMinutes(-2), read: true);
            var doomed = Save("Doomed row " + id, DateTime.Now.AddMinutes(-1));
            app.Home();
            Assert.Contains("row: Read row " + id, app.Do("tap Notifications"));

            // "menu Title|Action" opens the row's menu and picks the named action.
            var screen = app.Do("menu Read row " + id + "|Mark Unread");

            Assert.Contains("row: image RalleNix.Assets.Images.unread.png | Read row " + id, screen);
            // Mark Unread writes IsRead false to the database as well as showing the icon.
            Assert.False(App.Database.GetItemAsync(read.ID).Result.IsRead);

            screen = app.Do("menu Doomed row " + id + "|Delete");

            Assert.DoesNotContain("Doomed row " + id, screen);
            // Delete keeps the row in the database, flagged IsDeleted, and only hides it from the
            // list.
            Assert.True(App.Database.GetItemAsync(doomed.ID).Result.IsDeleted);
        }

        [Fact]
        public void TappingRowOpensDetailsMarksReadLowersBadgeAndDeleteGoesBack()
        {
            var id = Guid.NewGuid().ToString();
            // A fixed sent time gives a known expected text. "Sent at " + sent uses the current
            // culture's DateTime format.
            var sent = new DateTime(2026, 3, 7, 15, 5, 0);
            var row = Save("Details row " + id, sent, DateTime.Now, content: "Roads are icy.");
            app.Home();
            // The unread count comes back as a string, so it is parsed to predict the badge after
            // the tap.
            var unread = int.Parse(App.Database.UnreadCountAsync().Result);
            app.Do("tap Notifications");

            var screen = app.Do("tap Details row " + id);

            Assert.Contains("--- //tabs/home/notificationhistorypage/notificationdetailspage", screen);
            Assert.Contains("Sent at " + sent + " on Alerts", screen);
            Assert.Contains("Roads are icy.", screen);
            Assert.True(App.Database.GetItemAsync(row.ID).Result.IsRead);
            // Reaches the home page through the shell's first item, section and content.
            var home = (LandingPage)app.Shell.Items[0].Items[0].Items[0].Content;
            // Opening an unread row lowers the badge by one.
            Assert.Equal((unread - 1).ToString(), home.FindByName<Label>("Badge").Text);

            screen = app.Do("tap Delete");

            // The route must end its line, so the history page itself is showing again.
            Assert.Contains("--- //tabs/home/notificationhistorypage" + Environment.NewLine, screen);
            Assert.DoesNotContain("Details row " + id, screen);
            Assert.True(App.Database.GetItemAsync(row.ID).Result.IsDeleted);
        }

        [Fact]
        public void HtmlNotificationShowsServerPageAndLinksOpenInModalWebPage()
        {
            var id = Guid.NewGuid().ToString();
            var link = "https://www.county.example/roads";
            // The content holds matched <p> and <a> pairs, so Save flags the row as HTML.
            var row = Save("Html row " + id, DateTime.Now, content: $"<p>See <a href=\"{link}\">roads</a></p>");
            app.Home();
            app.Do("tap Notifications");

            var screen = app.Do("tap Html row " + id);

            // An HTML row loads the server's details page for its RequestId instead of showing the
            // raw markup.
            Assert.Contains("web " + app.Server.Url + "apps/MobileContentServer/Notifications/Details/" + row.RequestId, screen);
            Assert.DoesNotContain("<p>See", screen);

            screen = app.Do("link " + link);

            // A link opened from that page shows up in a modal WebPage.
            Assert.Contains("--- modal WebPage", screen);
            Assert.Contains("web " + link, screen);

            // "back" closes only the modal, so the details page with the server page is still
            // there.
            screen = app.Do("back");

            Assert.Contains("--- //tabs/home/notificationhistorypage/notificationdetailspage", screen);
            Assert.Contains("web " + app.Server.Url, screen);
        }

        /// <summary>
        /// Worked cases: null gives "". A future time (-30) or 0 gives "Just now". 65 seconds gives
        /// "1 minute ago" and 3900 gives "1 hour ago". 90000 seconds, 25 hours, gives "1 day ago",
        /// and 331200 seconds, 92 hours, gives "3 days ago".
        /// </summary>
        [Theory]
        [InlineData(null, "")]
        [InlineData(-30.0, "Just now")]
        [InlineData(0.0, "Just now")]
        [InlineData(30.0, "30 seconds ago")]
        [InlineData(65.0, "1 minute ago")]
        [InlineData(600.0, "10 minutes ago")]
        [InlineData(3900.0, "1 hour ago")]
        [InlineData(18000.0, "5 hours ago")]
        [InlineData(90000.0, "1 day ago")]
        [InlineData(331200.0, "3 days ago")]
        public void DateTimeToStringConverterRanges(double? secondsAgo, string expected)
        {
            IValueConverter converter = null;
            // The converter is the page's "converter" resource. The page is built inside app.Run.
            app.Run(() => converter = (IValueConverter)new NotificationHistoryPage().Resources["converter"]);
            object value = secondsAgo.HasValue ? DateTime.Now.AddSeconds(-secondsAgo.Value) : null;

            Assert.Equal(expected, converter.Convert(value, typeof(string), null, null));
        }

        /// <summary>
        /// HTML needs a matched tag pair, as in &lt;p&gt;…&lt;/p&gt;; a lone &lt;br&gt; does not
        /// count.
        /// </summary>
        [Theory]
        [InlineData("<p>Road <b>closed</b></p>", true)]
        [InlineData("Line one<br>Line two", false)]
        [InlineData("Plain text", false)]
        public void IsHtmlNeedsMatchedTagPair(string text, bool expected)
        {
            Assert.Equal(expected, Utilities.IsHtml(text));
        }
    }
}

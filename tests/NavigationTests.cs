/*
 * Drives the app with text commands such as "tap", "back" and "link", and checks the text screens
 * that app.Home and app.Do return. A screen starts with "--- " and the shell route. Web views show
 * as "web" lines, the tab bar marks the current tab with asterisks, and list entries appear as
 * "item:" or "row:" lines. The tests cover the home tiles, the web tabs, tab switching, the header
 * buttons, the unread badge and the history row colours. Rows added to the static App.Database are
 * deleted in finally blocks, since every class in the "app" collection works on that same
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleNix.Helpers;
using RalleNix.Models;
using RalleNix.Views;
using Xamarin.Forms;
using Xunit;

namespace RalleNix.Tests
{
    [Collection("app")]
    public class NavigationTests
    {
        readonly TheApp app;

        public NavigationTests(TheApp app)
        {
            this.app = app;
        }

        [Fact]
        public void HomeTilesOpenTheServicesTabTheEmergencyPageOrTheirAddress()
        {
            var home = app.Home();
            // The home screen is expected to list seven tiles, each on its own "item: " line.
            Assert.Equal(7, Lines(home).Count(l => l.StartsWith("item: ")));

            var news = app.Do("tap News Center");
            // News Center pushes a web page under the home route instead of switching tabs.
            Assert.StartsWith("--- //tabs/home/webpage", news);
            Assert.Contains("web https://www.portal.example/news/", news);

            app.Home();
            // The Services tile switches to the Services tab, which the tab bar marks with
            // asterisks.
            Assert.Contains("tabs: Home | Contact | Locations | *Services* | Streaming", app.Do("tap Services"));
        }

        [Fact]
        public void EmergencyPageTileOpensItsAddressAndBackReturnsHome()
        {
            app.Home();
            Assert.StartsWith("--- //tabs/home/emergencypage", app.Do("tap Emergency Information"));
            // Response Guide opens its web address on top of the emergency page.
            Assert.Contains("web https://www.portal.example/emergencymanagement/cerg", app.Do("tap Response Guide"));
            // "back" pops only that web page, so the emergency page shows again.
            Assert.StartsWith("--- //tabs/home/emergencypage", app.Do("back"));
            // "tap Back" uses the page's own Back button. The "\n" after the route matches the
            // home root and not a deeper route such as //tabs/home/webpage.
            Assert.StartsWith("--- //tabs/home\n", app.Do("tap Back"));
        }

        [Fact]
        public void ServicesTileOpensItsAddressAndClearsTheSelection()
        {
            app.Home();
            app.Do("tap Contact");
            app.Do("tap Services");
            Assert.Contains("web https://www.portal.example/dta_mobileepay/", app.Do("tap Car Tax"));
            app.Do("back");
            // The current page is cast so the test can read the CollectionView's selection
            // directly.
            var services = (ServicesPage)app.Shell.CurrentPage;
            Assert.Null(services.FindByName<CollectionView>("cvServices").SelectedItem);
            // A tile left selected would not open again.
            Assert.Contains("web https://www.portal.example/dta_mobileepay/", app.Do("tap Car Tax"));
        }

        [Fact]
        public void WebTabsShowTheirAddressesAndReloadTheBaseOnReturn()
        {
            // Each web tab with the address it is expected to load.
            var tabs = new Dictionary<string, string>
            {
                ["Contact"] = "https://www.county.example/topics/contact-us",
                ["Locations"] = "https://www.county.example/myneighborhood/",
                ["Streaming"] = "https://www.county.example/cableconsumer/channel-16/government-television",
            };
            var loads = new Dictionary<string, int>();
            app.Home();
            foreach (var tab in tabs)
            {
                Assert.Contains("web " + tab.Value, app.Do("tap " + tab.Key));
                var name = tab.Key;
                // Counts this tab's Navigating events from now on. The handler below captures
                // name, so each handler adds to its own tab's entry.
                loads[name] = 0;
                ((WebPage)app.Shell.CurrentPage).FindByName<WebView>("WebViewControl").Navigating += (sender, e) => loads[name]++;
                // Following a link moves the tab away from its base address, so the second loop
                // can check that coming back reloads the base.
                Assert.Contains("web https://elsewhere.example/" + tab.Key, app.Do("link https://elsewhere.example/" + tab.Key));
            }
            foreach (var tab in tabs)
            {
                loads[tab.Key] = 0;
                // The trailing "\n" makes the address match the whole line, so a longer address
                // that only starts with the base would fail.
                Assert.Contains("web " + tab.Value + "\n", app.Do("tap " + tab.Key));
                // Reloaded once on the way in, not again when the page appears.
                Assert.Equal(1, loads[tab.Key]);
            }
        }

        [Fact]
        public void SwitchingOrRetappingTabsPopsPushedPages()
        {
            app.Home();
            // Pushes a page on the home tab, then switches away, so returning to Home must show
            // the root and not the pushed page.
            app.Do("tap News Center");
            app.Do("tap Contact");
            Assert.StartsWith("--- //tabs/home\n", app.Do("tap Home"));

            // Tapping the tab that is already showing must also pop back to its root.
            Assert.StartsWith("--- //tabs/home/webpage", app.Do("tap News Center"));
            Assert.StartsWith("--- //tabs/home\n", app.Do("tap Home"));
        }

        [Fact]
        public void HeaderOpensSearchHistoryAndSettings()
        {
            app.Home();
            // Search opens a web address; the other header buttons push pages under the home
            // route.
            Assert.Contains("web https://www.publicinfo.example/search", app.Do("tap Search"));
            app.Home();
            Assert.Contains("--- //tabs/home/notificationhistorypage\n", app.Do("tap Notifications"));
            app.Home();
            Assert.Contains("--- //tabs/home/settingspage\n", app.Do("tap Settings"));
        }

        [Fact]
        public void BadgeShowsTheUnreadCountCappedAt99AndHidesAtNone()
        {
            app.Home();
            // Marks every unread row as read so the badge starts hidden. The .Result and .Wait
            // calls block until each database task ends.
            foreach (var unread in App.Database.GetItemsAsync().Result.Where(n => !n.IsRead))
            {
                unread.IsRead = true;
                App.Database.SaveItemAsync(unread).Wait();
            }
            var added = new List<NotificationReceived>();
            try
            {
                // With nothing unread, no badge line sits between the Notifications and Settings
                // lines.
                Assert.Contains("[Notifications]\n[Settings]", HomeAgain());
                added.AddRange(Add("Badge", 3));
                Assert.Contains("[Notifications]\n3\n[Settings]", HomeAgain());
                // 3 + 147 = 150 unread rows, more than 99, so the badge shows "99+".
                added.AddRange(Add("Badge more", 147));
                Assert.Contains("[Notifications]\n99+\n[Settings]", HomeAgain());
            }
            finally
            {
                // Deletes the added rows, then reloads the home page so the badge is counted again
                // for later tests.
                foreach (var notification in added)
                    App.Database.DeleteItemAsync(notification).Wait();
                app.Home();
                HomeAgain();
            }
        }

        [Fact]
        public void EveryImageTheAppNamesIsEmbedded()
        {
            // One unread row gives the history page an image to show.
            var added = Add("Image row", 1);
            try
            {
                // Joins the screens of several pages so one check covers every image they show.
                var screens = app.Home() + app.Do("tap Contact") + app.Do("tap Services") + app.Do("tap Home")
                    + app.Do("tap Emergency Information") + app.Do("tap Back") + app.Do("tap Notifications");
                Assert.Contains("image RalleNix.Assets.Images.unread.png | Image row 0", screens);
                Assert.DoesNotContain("(missing)", screens);
            }
            finally
            {
                App.Database.DeleteItemAsync(added[0]).Wait();
            }
            // Names of all resources embedded in the assembly that holds EmbeddedImages.
            var embedded = typeof(EmbeddedImages).Assembly.GetManifestResourceNames();
            // IsLiteral keeps only const fields. Their values are kept when they end in ".png", so
            // each named image must have a resource of exactly that name.
            var named = typeof(Constants).GetFields().Where(f => f.Name.StartsWith("IMG_") && f.IsLiteral)
                .Select(f => (string)f.GetValue(null)).Where(n => n.EndsWith(".png")).ToList();
            // Guards against the filter matching nothing, which would let the Except check pass
            // with no images named.
            Assert.NotEmpty(named);
            // Except leaves the names that have no resource, so an empty result means every one
            // was found.
            Assert.Empty(named.Except(embedded));
        }

        [Fact]
        public void SelectedHistoryRowTakesItsColourUntilAnotherIsSelected()
        {
            var added = Add("Colour row", 2);
            // While attached, this handler cancels every shell navigation.
            EventHandler<ShellNavigatingEventArgs> stay = (sender, e) => e.Cancel();
            try
            {
                app.Home();
                app.Do("tap Notifications");
                // Holds the details page back, so the history shows the moment after the tap.
                app.Shell.Navigating += stay;
                var first = app.Do("tap Colour row 0");
                Assert.StartsWith("--- //tabs/home/notificationhistorypage\n", first);
                // Only the tapped row carries a background colour; the other row shows none.
                Assert.EndsWith("(background #FFFFFFFF)", Row(first, "Colour row 0"));
                Assert.DoesNotContain("(background", Row(first, "Colour row 1"));

                // Selecting the second row moves the colour to it and clears the first.
                var second = app.Do("tap Colour row 1");
                Assert.DoesNotContain("(background", Row(second, "Colour row 0"));
                Assert.EndsWith("(background #FFFFFFFF)", Row(second, "Colour row 1"));
            }
            finally
            {
                // The handler is removed in finally so later tests can navigate again.
                app.Shell.Navigating -= stay;
                foreach (var notification in added)
                    App.Database.DeleteItemAsync(notification).Wait();
                app.Home();
            }
        }

        /// <summary>
        /// Leaves Home for Contact and comes back. The badge tests read the count from the home
        /// screen this returns.
        /// </summary>
        string HomeAgain()
        {
            app.Do("tap Contact");
            return app.Do("tap Home");
        }

        /// <summary>
        /// Saves count unread notifications on channel 2, titled from "title 0" to "title count-1".
        /// Their RequestIds share one Guid per call, so repeated calls never clash, and the rows
        /// are returned for cleanup.
        /// </summary>
        static List<NotificationReceived> Add(string title, int count)
        {
            var run = Guid.NewGuid().ToString("N");
            var added = new List<NotificationReceived>();
            for (int i = 0; i < count; i++)
            {
                var notification = new NotificationReceived { RequestId = $"{run}-{i}", Title = $"{title} {i}", Content = "text", ChannelId = 2, Sent = DateTime.Now, Received = DateTime.Now };
                App.Database.SaveItemAsync(notification).Wait();
                added.Add(notification);
            }
            return added;
        }

        static string[] Lines(string screen) => screen.Split('\n');

        /// <summary>
        /// Picks the one history line for a title. Matching "title |" keeps "Colour row 1" from
        /// also matching "Colour row 10"; Single throws on no match or on several.
        /// </summary>
        static string Row(string screen, string title) => Lines(screen).Single(l => l.StartsWith("row: ") && l.Contains(title + " |"));
    }
}

/*
 * Tests the settings screen and push handling of the one running app that the "app" collection
 * shares. Each test types commands on the phone screen through app.Do, then checks the printed
 * text (hub calls, tray, alerts, screen) and the stored Preferences. Tests that change channel,
 * token or registration keys snapshot them with TheApp.SavePreferences and put them back in
 * finally, because every test sees the same preference store. The helpers at the end open Settings
 * from Home, reveal the support tools, set the channel flags and build push commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using RalleNix.Models;
using RalleNix.ViewModels;
using Xamarin.Essentials;
using Xunit;

namespace RalleNix.Tests
{
    /// <summary>
    /// Joins the collection whose fixture is TheApp, so xUnit builds one app for all classes in it
    /// and runs those classes one after another rather than in parallel.
    /// </summary>
    [Collection("app")]
    public class SettingsTests
    {
        /// <summary>
        /// Used as the text to tap, so it must match the label on the settings screen exactly,
        /// spaces included.
        /// </summary>
        const string Version = "Version: 1.0    Build: 1";
        readonly TheApp app;

        public SettingsTests(TheApp app)
        {
            this.app = app;
        }

        [Fact]
        public void ChannelSwitchesRegisterWithAllChosenTagsAndUnregisterWithNone()
        {
            var saved = TheApp.SavePreferences();
            try
            {
                Choose(alert: false, news: false, test: false);
                // Clearing pid lets the test see the registration write it again, this time as the
                // token handle.
                Preferences.Set("pid", string.Empty);
                var handle = Preferences.Get("token", string.Empty);
                // Set one second back so that lastsync > before still holds when the clock's
                // resolution is coarse.
                var before = DateTime.Now.AddSeconds(-1);
                OpenSettings();

                // Tapping the first channel turns alert on, which should produce both a plain and
                // a template registration under the stored token.
                var screen = app.Do("tap sIsCategory1");
                Assert.Contains($"hub: registered {handle} tags [alert]", screen);
                Assert.Contains($"hub: registered template defaultTemplate for {handle} tags [alert]", screen);
                Assert.Contains("[x] sIsCategory1", screen);
                Assert.True(Preferences.Get("alert", false));
                Assert.Equal(handle, Preferences.Get("pid", string.Empty));
                Assert.True(Preferences.Get("lastsync", DateTime.MinValue) > before);
                Assert.Equal(handle, ((SettingsPageViewModel)app.Shell.CurrentPage.BindingContext).PID);

                // Each tap re-registers with the full set of chosen tags: alert then news gives
                // [alert,news], and turning alert off leaves [news].
                Assert.Contains($"hub: registered {handle} tags [alert,news]", app.Do("tap sIsCategory2"));
                Assert.Contains($"hub: registered {handle} tags [news]", app.Do("tap sIsCategory1"));

                // Turning off the last channel unregisters instead of registering with no tags,
                // and clears pid and lastsync.
                screen = app.Do("tap sIsCategory2");
                Assert.Contains($"hub: unregistered {handle}", screen);
                Assert.Contains("[ ] sIsCategory2", screen);
                // The "none" default shows that pid was stored as empty rather than removed.
                Assert.Equal(string.Empty, Preferences.Get("pid", "none"));
                Assert.Equal(DateTime.MinValue, Preferences.Get("lastsync", DateTime.Now));
            }
            finally
            {
                TheApp.RestorePreferences(saved);
            }
        }

        [Fact]
        public void NotificationsOffForcesSwitchesOffAndAlertsAfterTheFirstRegistration()
        {
            var saved = TheApp.SavePreferences();
            try
            {
                // Alert and news are stored on, but with notifications off on the phone, opening
                // Settings shows both off, writes alert false and makes no hub call.
                Choose(alert: true, news: true, test: false);
                // While firstRegistration is true, the first tap registers without the Push
                // Notifications alert and then clears the flag.
                Preferences.Set("firstRegistration", true);
                Phone.NotificationsEnabled = false;

                var screen = OpenSettings();
                Assert.Contains("[ ] sIsCategory1", screen);
                Assert.Contains("[ ] sIsCategory2", screen);
                Assert.DoesNotContain("hub:", screen);
                Assert.False(Preferences.Get("alert", true));

                screen = app.Do("tap sIsCategory1");
                Assert.Contains("tags [alert]", screen);
                Assert.DoesNotContain("alert: Push Notifications", screen);
                Assert.False(Preferences.Get("firstRegistration", true));

                // The second tap, with notifications still off, raises the alert; OK dismisses it
                // so later tests are not blocked.
                Assert.Contains("alert: Push Notifications: ", app.Do("tap sIsCategory1"));
                app.Do("tap OK");
            }
            finally
            {
                // NotificationsEnabled is phone state that SavePreferences does not cover, so it
                // is reset here.
                Phone.NotificationsEnabled = true;
                TheApp.RestorePreferences(saved);
            }
        }

        [Fact]
        public void QuickTapsRevealTestChannelAndSupportTools()
        {
            Assert.DoesNotContain("sIsCategory3", OpenSettings());

            // Taps only count within one burst: the 0.35 s wait ends a burst, so three taps, a
            // pause and three more still hide the test channel, while four in one burst show it.
            app.Do("taps 3 UnhideTest");
            app.Do("wait 0.35");
            Assert.DoesNotContain("sIsCategory3", app.Do("taps 3 UnhideTest"));
            app.Do("wait 0.35");
            Assert.Contains("[UnhideTest]\nTest\n[ ] sIsCategory3", app.Do("taps 4 UnhideTest"));

            // The version label follows the same rule: two quick taps are not enough and three
            // show Email Info and Upload Log.
            Assert.DoesNotContain("[Email Info]", app.Do($"taps 2 {Version}"));
            app.Do("wait 0.35");
            Assert.Contains("[Email Info]\n[Upload Log]", app.Do($"taps 3 {Version}"));
        }

        [Fact]
        public void EmailInfoHoldsVersionBuildInstallIdAndPid()
        {
            var saved = TheApp.SavePreferences();
            try
            {
                Preferences.Set("pid", "pid-email-13");
                OpenSupportTools();
                var mail = app.Do("tap Email Info");
                Assert.Contains("mail to: webadmin@localgov.example", mail);
                Assert.Contains("mail body: Version: 1.0\nmail body: Build: 1\n"
                    + $"mail body: Install ID: {Preferences.Get("installid", "none")}\nmail body: PID: pid-email-13\n", mail);

                // With an empty pid, the PID line is left out of the mail body entirely, while
                // Install ID stays.
                Preferences.Set("pid", string.Empty);
                mail = app.Do("tap Email Info");
                Assert.Contains("mail body: Install ID: ", mail);
                Assert.DoesNotContain("PID", mail);
            }
            finally
            {
                TheApp.RestorePreferences(saved);
            }
        }

        [Fact]
        public void UploadLogPostsRowsWithInstallIdAndPid()
        {
            var saved = TheApp.SavePreferences();
            try
            {
                // A fresh pid per run picks this test's rows out of everything the server has
                // collected.
                var pid = "pid-upload-" + Guid.NewGuid().ToString("N");
                Preferences.Set("pid", pid);
                // The log row's message is the pid, so the uploaded row can be matched by both
                // fields.
                App.Database.SaveLogItemAsync(new LogItem { Timestamp = DateTime.UtcNow.ToString("o"), Type = "Info", Message = pid }).Wait();
                OpenSupportTools();

                Assert.Contains("alert: Upload Log: Your log has been sent [Ok]", app.Do("tap Upload Log"));
                app.Do("tap Ok");
                List<MobileContentServer.LogUploadRow> rows;
                // Copied under a lock on the list itself, so the assertions work on a snapshot.
                lock (app.Server.UploadedLog)
                    rows = app.Server.UploadedLog.Where(r => r.PID == pid).ToList();
                Assert.Contains(rows, r => r.Message == pid);
                Assert.All(rows, r => Assert.Equal(Preferences.Get("installid", "none"), r.InstallID));
            }
            finally
            {
                TheApp.RestorePreferences(saved);
            }
        }

        [Fact]
        public void NewTokenIsStoredAndRegisteredWithTheChosenTags()
        {
            var saved = TheApp.SavePreferences();
            // Captures what the service prints, because the call is made outside app.Do.
            var output = new StringWriter();
            var before = Phone.Out;
            try
            {
                // Alert and test on with news off should give the tags [alert,test], in that
                // order.
                Choose(alert: true, news: false, test: true);
                var token = "fcm-new-" + Guid.NewGuid().ToString("N");
                Phone.Out = output;
                // Firebase calls the service on a thread of its own.
                Task.Run(() => new Droid.FirebaseService().OnNewToken(token)).Wait();
                // Restored right after the call; finally restores it again if the call throws.
                Phone.Out = before;

                Assert.Equal(token, Preferences.Get("token", string.Empty));
                Assert.Contains($"hub: registered {token} tags [alert,test]", output.ToString());
                Assert.Contains($"hub: registered template defaultTemplate for {token} tags [alert,test]", output.ToString());
                Assert.Equal(token, Preferences.Get("pid", string.Empty));
            }
            finally
            {
                Phone.Out = before;
                TheApp.RestorePreferences(saved);
            }
        }

        [Fact]
        public void PushedMessageIsStoredOnceRaisesTheBadgeAndShowsInTheTray()
        {
            var saved = TheApp.SavePreferences();
            // Kept so that finally can put back the server's notifications file, which this test
            // overwrites.
            var notifications = File.ReadAllText(app.NotificationsFile);
            var id = "push-" + Guid.NewGuid().ToString("N");
            try
            {
                app.Home();
                // The badge after one push should read this count plus one.
                int unread = int.Parse(App.Database.UnreadCountAsync().Result);
                var screen = app.Do(Push(id, "Road closed " + id, "Main St is closed"));
                Assert.Contains($"tray: Road closed {id}: Main St is closed", screen);
                Assert.Contains($"[Notifications]\n{unread + 1}\n[Settings]", screen);

                Choose(alert: true, news: false, test: false);
                // Serves the pushed notification again from the server with the same RequestId;
                // lastsync an hour back puts it inside the pull window, and the pull must store no
                // second row and play no sound.
                Preferences.Set("lastsync", DateTime.Now.AddHours(-1));
                File.WriteAllText(app.NotificationsFile, $"[{{\"Title\":\"Road closed {id}\",\"Content\":\"Main St is closed\",\"RequestId\":\"{id}\","
                    + $"\"Created\":\"{DateTime.Now:yyyy-MM-ddTHH:mm:ss}\",\"ChannelID\":2}}]");
                app.Do("tap Notifications");
                Assert.DoesNotContain("sound:", app.Do("pull"));
                Assert.Single(App.Database.GetItemsAsync().Result, n => n.RequestId == id);

                // With notifications off, a push is still stored but produces no tray entry.
                Phone.NotificationsEnabled = false;
                app.Home();
                screen = app.Do(Push(id + "-off", "Off " + id, "Not shown"));
                Assert.DoesNotContain("tray:", screen);
                Assert.Single(App.Database.GetItemsAsync().Result, n => n.RequestId == id + "-off");
            }
            finally
            {
                Phone.NotificationsEnabled = true;
                File.WriteAllText(app.NotificationsFile, notifications);
                TheApp.RestorePreferences(saved);
                // Leaves the app on Home so that the next test starts from there.
                app.Home();
            }
        }

        /// <summary>
        /// Builds a push command with a JSON payload; doubled braces print literal braces, and
        /// title and message are inserted unescaped, so they must not contain quotes.
        /// </summary>
        static string Push(string id, string title, string message) =>
            $"push {{\"notificationid\":\"{id}\",\"title\":\"{title}\",\"message\":\"{message}\",\"ishtml\":\"False\",\"sent\":\"2026-03-01T10:00:00\",\"channel\":\"2\"}}";

        string OpenSettings()
        {
            app.Home();
            return app.Do("tap Settings");
        }

        /// <summary>
        /// Three quick taps on the version label reveal Email Info and Upload Log.
        /// </summary>
        void OpenSupportTools()
        {
            OpenSettings();
            app.Do($"taps 3 {Version}");
        }

        /// <summary>
        /// Writes all three channel flags, so no flag left over from an earlier test affects the
        /// registration tags.
        /// </summary>
        static void Choose(bool alert, bool news, bool test)
        {
            Preferences.Set("alert", alert);
            Preferences.Set("news", news);
            Preferences.Set("test", test);
        }
    }
}

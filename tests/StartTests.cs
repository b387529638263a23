/*
 * Checks what starting the app does: the launch ends on MainActivity, showing the Home tab with
 * the platform implementations registered; the install id is created once and kept across a
 * relaunch; and log rows older than the retention are removed. It uses the same shared app as the
 * settings tests.
 */
using System;
using System.Linq;
using Android.StandIn;
using RalleNix.Interfaces;
using RalleNix.Models;
using RalleNix.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace RalleNix.Tests
{
    [Collection("app")]
    public class StartTests
    {
        readonly TheApp app;

        public StartTests(TheApp app)
        {
            this.app = app;
        }

        [Fact]
        public void SplashStartsMainActivityAndShowsHome()
        {
            var screen = app.Home();

            Assert.IsType<Droid.MainActivity>(Phone.CurrentActivity);
            Assert.Equal("//tabs/home", app.Shell.CurrentState.Location.ToString());
            Assert.IsType<LandingPage>(app.Shell.CurrentPage);
            Assert.Contains("tabs: *Home* | Contact | Locations | Services | Streaming", screen);
            Assert.IsType<Droid.Dependencies.NotificationManager>(DependencyService.Get<INotificationManager>());
            Assert.IsType<Droid.Dependencies.SettingsInfo>(DependencyService.Get<ISettingsInfo>());
        }

        [Fact]
        public void InstallIdIsWrittenOnceAcrossStarts()
        {
            // The fixture has already launched once, so the id read here comes from that start and
            // must survive one more launch.
            var first = Preferences.Get("installid", string.Empty);
            app.Launch();

            Assert.NotEqual(string.Empty, first);
            Assert.Equal(first, Preferences.Get("installid", string.Empty));
        }

        [Fact]
        public void StartCleansLogRowsPastTheRetention()
        {
            // One day past the retention, so this row should be removed, while the row from one
            // day ago stays.
            var old = DateTime.Now.ToUniversalTime().AddDays(-RalleNix.Helpers.Constants.DatabaseCleaningDaysRetained - 1).ToString("o");
            var recent = DateTime.Now.ToUniversalTime().AddDays(-1).ToString("o");
            App.Database.SaveLogItemAsync(new LogItem { Timestamp = old, Type = "Info", Message = "old row" }).Wait();
            App.Database.SaveLogItemAsync(new LogItem { Timestamp = recent, Type = "Info", Message = "recent row" }).Wait();

            app.Launch();
            var messages = App.Database.GetLogItemsAsync().Result.Select(l => l.Message).ToList();
            // Cleaning can finish after Launch returns, so this polls up to 50 times at 100 ms,
            // about five seconds, until the old row is gone.
            for (int i = 0; i < 50 && messages.Contains("old row"); i++)
            {
                System.Threading.Thread.Sleep(100);
                messages = App.Database.GetLogItemsAsync().Result.Select(l => l.Message).ToList();
            }

            Assert.DoesNotContain("old row", messages);
            Assert.Contains("recent row", messages);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.StandIn;
using MobileContentServer;
using RalleNix;
using RalleNix.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace RalleNix.Tests
{
    /// <summary>
    /// The app, started once for the test run as the launcher starts it: the content server
    /// replacement on loopback, the app's settings pointed at it, and SplashActivity launched on
    /// the device stand-in. Its data (database, preferences) lives in a fresh folder of its own.
    /// </summary>
    public class TheApp : IDisposable
    {
        public TheApp()
        {
            DataFolder = Directory.CreateTempSubdirectory("rallenix-tests-").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            NotificationsFile = Path.Combine(DataFolder, "notifications.json");
            File.WriteAllText(NotificationsFile, "[]");
            Constants.DatabaseCleaningDelay = 0;
            Constants.SyncDelay = 0;

            Server = ContentServer.Start(NotificationsFile);
            Constants.URL_MOBILE_CONTENT_SERVER = Server.Url + "apps/MobileContentServer/Notifications/";
            App.AzureBackendUrl = Server.Url.TrimEnd('/');
            Launch();
        }

        public string DataFolder { get; }
        public string NotificationsFile { get; }
        public Server Server { get; }

        public Shell Shell => Shell.Current;

        /// <summary>
        /// Starts the app's launcher activity, as a tap on its icon does; returns what the start printed.
        /// </summary>
        public string Launch() => Capture(() => Phone.Launch(typeof(Droid.MainActivity).Assembly));

        /// <summary>
        /// Types one command on the screen; returns what it printed, the screen last.
        /// </summary>
        public string Do(string command) => Capture(() => Phone.Screen.Execute(command));

        /// <summary>
        /// Back to the Home tab's root with nothing on top, as the user would get there.
        /// </summary>
        public string Home()
        {
            Phone.Do(() =>
            {
                while (Shell.Navigation.ModalStack.Count > 0)
                    Shell.Navigation.PopModalAsync(false);
                Shell.GoToAsync("//tabs/home", false);
            });
            return Capture(Phone.Screen.Show);
        }

        /// <summary>
        /// The preferences that channel and registration tests change, as stored, to put back after.
        /// </summary>
        public static Dictionary<string, string> SavePreferences() =>
            new[] { "alert", "news", "test", "pid", "lastsync", "token", "firstRegistration" }.ToDictionary(k => k, k => Preferences.Get(k, (string)null));

        public static void RestorePreferences(Dictionary<string, string> saved)
        {
            foreach (var pair in saved)
                Preferences.Set(pair.Key, pair.Value);
        }

        /// <summary>
        /// Runs on the app's main thread and waits for what it started.
        /// </summary>
        public void Run(Action action) => Phone.Do(action);

        static string Capture(Action action)
        {
            var output = new StringWriter();
            var before = Phone.Out;
            Phone.Out = output;
            try
            {
                action();
            }
            finally
            {
                Phone.Out = before;
            }
            return output.ToString();
        }

        public void Dispose() => Server.Dispose();
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<TheApp>
    {
    }
}

// Stand-in for the phone's launcher: starts the content server replacement on loopback, points
// the app's server settings at it, starts the app's MainLauncher activity (SplashActivity) through
// the device stand-in and hands standard input to the screen. Usage: [notifications.json]
using System;
using Android.StandIn;
using MobileContentServer;
using RalleNix;
using RalleNix.Helpers;

namespace Launcher
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = ContentServer.Start(args.Length > 0 ? args[0] : null))
            {
                Constants.URL_MOBILE_CONTENT_SERVER = server.Url + "apps/MobileContentServer/Notifications/";
                App.AzureBackendUrl = server.Url.TrimEnd('/');

                Phone.Launch(typeof(RalleNix.Droid.MainActivity).Assembly);
                Phone.Screen.Show();

                string line;
                while ((line = Console.ReadLine()) != null && Phone.Screen.Execute(line))
                {
                }
            }
        }
    }
}

/*
 * Launcher activity shown with the splash theme that immediately starts MainActivity. NoHistory
 * keeps it off the back stack, so pressing Back from the main screen does not return here.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace RalleNix.Droid
{
    [Activity(Theme = "@style/SplashScreen", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, Label = "@string/appName", Icon = "@mipmap/icon")]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
        }
    }
}

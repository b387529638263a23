/*
 * Android entry activity for the Forms app. It stays in portrait and is kept, not recreated,
 * across the listed configuration changes. On create it publishes itself as Instance, initialises
 * Essentials and Forms, creates the notification channel and then loads App.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using RalleNix.Helpers;
using Xamarin.Forms;

namespace RalleNix.Droid
{
    [Activity(Label = "@string/appName", Icon = "@mipmap/icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// The running activity, for the services that need an Android context.
        /// </summary>
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set before Forms and App start, so code that runs during their start-up can already
            // reach the activity.
            Instance = this;

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // Its id is the one FirebaseService posts to, so it must exist before any push is
            // shown; creating an existing id again on a later launch adds no second channel.
            CreateNotificationChannel();
            LoadApplication(new App());
        }

        /// <summary>
        /// Hands the unread count to the Home page's badge, on the UI thread.
        /// </summary>
        public void UpdateUnreadNotificationsBadges()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                string count = await App.Database.UnreadCountAsync();
                // Subscribers must use the types object and string and this message name; the
                // count arrives as a string.
                MessagingCenter.Send<object, string>(this, "UpdateUnreadNotificationsBadges", count);
            });
        }

        void CreateNotificationChannel()
        {
            var channel = new NotificationChannel(Constants.NotificationChannelName, Constants.NotificationChannelName, NotificationImportance.Default);
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}

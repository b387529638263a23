/*
 * Connects the shared app's notification interface to Android. It reports whether the user allows
 * notifications and registers or removes the device with the push hub on a background thread.
 * Registration is handed to AzureNotificationHub, which stores the resulting handle in
 * preferences. It also refreshes unread badges through MainActivity and plays the default
 * notification sound. Apart from the permission check, these calls log exceptions instead of
 * throwing them.
 */
using System;
using Android.Content;
using Android.Media;
using Android.Net;
using AndroidX.Core.App;
using Xamarin.Essentials;
using RalleNix.Helpers;
using RalleNix.Droid.Helpers;
using RalleNix.Interfaces;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(RalleNix.Droid.Dependencies.NotificationManager))]
namespace RalleNix.Droid.Dependencies
{
    public class NotificationManager : INotificationManager
    {
        public bool NotificationsPermited()
        {
            return NotificationManagerCompat.From(Android.App.Application.Context).AreNotificationsEnabled();
        }

        public async Task RegisterDeviceForNotifications(string token, string[] tags)
        {
            // An empty token falls back to the value saved under "token" in preferences; a null
            // token is passed on unchanged.
            if (token == string.Empty)
            {
                token = Preferences.Get("token", string.Empty);
            }

            // The hub calls are synchronous, so they run off the caller's thread; the returned
            // task completes when they finish, and failures are logged rather than faulting it.
            await Task.Run(() =>
            {
                try
                {
                    // An empty tag list means unregister; a null tags array throws here, and the
                    // error is only logged.
                    if (tags.Length == 0)
                    {
                        AzureNotificationHub.UnRegister(token);
                    }
                    else
                    {
                        AzureNotificationHub.Register(token, tags);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Write(Constants.LogType.Error, "RegisterDeviceForNotifications Error: " + ex);
                }
            });
        }

        public void UpdateNotificationsBadges()
        {
            try
            {
                // Relies on MainActivity.Instance being set; if it is not, the resulting exception
                // is logged.
                MainActivity.Instance.UpdateUnreadNotificationsBadges();
            }
            catch (Exception ex)
            {
                Logging.Write(Constants.LogType.Error, "UpdateNotificationsBadges Error: " + ex);
            }
        }

        public void PlayNotificationSound()
        {
            try
            {
                // Plays the device's default notification sound.
                Android.Net.Uri notification = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                Ringtone r = RingtoneManager.GetRingtone(MainActivity.Instance.ApplicationContext, notification);
                // If GetRingtone returns null, Play throws and the error is logged.
                r.Play();
            }
            catch (Exception ex)
            {
                Logging.Write(Constants.LogType.Error, "PlayNotificationSound Error: " + ex);
            }
        }
    }
}

/*
 * Handles Firebase Cloud Messaging callbacks on Android. A new token is stored in Preferences
 * under "token" and passed to the platform INotificationManager with the tags from
 * NotificationPreferences. A data message becomes a NotificationReceived, which is saved to
 * App.Database; then the badges are updated and a local notification is posted on the channel that
 * MainActivity creates.
 */
using System;
using Android.App;
using AndroidX.Core.App;
using Firebase.Messaging;
using RalleNix.Helpers;
using RalleNix.Interfaces;
using RalleNix.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalleNix.Droid
{
    /// <summary>
    /// Firebase calls this service with a new device token and with each pushed data message.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            // NotificationManager and Synchronize read the token back from here.
            Preferences.Set("token", token);
            // Wait blocks this callback until registration finishes, and a failed task throws out
            // of OnNewToken as an AggregateException, since nothing here catches it.
            DependencyService.Get<INotificationManager>().RegisterDeviceForNotifications(token, NotificationPreferences.NotificationPreferencesToTags()).Wait();
        }

        /// <summary>
        /// The data fields are those of Constants.FCMTemplateBody.
        /// </summary>
        public override void OnMessageReceived(RemoteMessage message)
        {
            // Any exception below is logged and the message dropped, for example a channel or sent
            // value that Convert cannot parse; a failure after the save leaves the row stored with
            // no local notification.
            try
            {
                var data = message.Data;
                var notificationReceived = new NotificationReceived()
                {
                    ChannelId = Convert.ToInt32(data["channel"]),
                    Content = data["message"],
                    IsDeleted = false,
                    IsHtml = Utilities.IsHtml(data["message"]),
                    IsRead = false,
                    Received = DateTime.Now,
                    RequestId = data["notificationid"],
                    Sent = Convert.ToDateTime(data["sent"]),
                    Title = data["title"]
                };

                // Wait puts the row in the database before the badges are updated.
                App.Database.SaveItemAsync(notificationReceived).Wait();
                DependencyService.Get<INotificationManager>().UpdateNotificationsBadges();
                SendLocalNotification(notificationReceived);
            }
            catch (Exception ex)
            {
                Logging.Write(Constants.LogType.Error, "OnMessageReceived Error: " + ex);
            }
        }

        void SendLocalNotification(NotificationReceived notificationReceived)
        {
            var notification = new NotificationCompat.Builder(this, Constants.NotificationChannelName)
                .SetContentTitle(notificationReceived.Title)
                .SetContentText(notificationReceived.Content)
                .SetSmallIcon(Resource.Mipmap.icon)
                .SetAutoCancel(true)
                .Build();

            // The id is the hash of RequestId, so a second message with the same RequestId
            // replaces the first in the tray rather than adding another.
            NotificationManagerCompat.From(this).Notify(notificationReceived.RequestId.GetHashCode(), notification);
        }
    }
}

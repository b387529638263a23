/*
 * Pulls new notifications from the content server into the local database. SyncNotifications
 * decides from notification permission and the stored lastsync time whether a sync may run. It
 * then runs NotificationTask at once for a pull-down refresh, or on a background task after a
 * delay otherwise. NotificationTask downloads each unseen notification, saves it, and on any new
 * arrival plays a sound and opens the history page. lastsync moves forward only after a sync that
 * returns true.
 */
using RalleNix.Interfaces;
using RalleNix.Models;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalleNix.Helpers
{
    public class Synchronize
    {
        /// <summary>
        /// async void: the caller moves on at the first await and never sees the outcome, and
        /// exceptions are logged here.
        /// </summary>
        public async void SyncNotifications(bool calledFromPulldown)
        {
            DateTime lastSync;
            
            try
            {
                lastSync = Preferences.Get("lastsync", DateTime.MinValue);
                if (DependencyService.Get<INotificationManager>().NotificationsPermited())
                {
                    // A stored DateTime.MinValue, which is the default and the value written when
                    // permission is missing, means no sync runs here.
                    if (lastSync > DateTime.MinValue)
                    {
                        if (calledFromPulldown)
                        {
                            var success = await NotificationTask(lastSync, calledFromPulldown);
                            if (success)
                            {
                                Preferences.Set("lastsync", DateTime.Now);
                            }
                        }
                        else
                        {
                            // Runs on the thread pool, so the sleep below blocks a pool thread
                            // instead of the calling one.
                            await Task.Run(async () =>
                            {
                                try
                                {
                                    if (Constants.SyncDelay > 0)
                                    {
                                        // SyncDelay is in seconds, so a value of 5 sleeps 5000 ms;
                                        // zero or less skips the wait.
                                        Thread.Sleep(Constants.SyncDelay * 1000); // To allow the subscriptions to register
                                    }

                                    var success = await NotificationTask(lastSync, calledFromPulldown);
                                    if (success)
                                    {
                                        Preferences.Set("lastsync", DateTime.Now);
                                    }
                                }
                                catch(Exception ex)
                                {
                                    await Logging.WriteAsync(Constants.LogType.Error, "Error from task launched by SyncNotifications: " + ex.ToString());
                                }
                            });
                        }

                        return;
                    }
                    else
                    {
                        await Logging.WriteAsync(Constants.LogType.Info, "Sync not required");
                        return;
                    }
                }
                else
                {
                    // Without permission the sync time is cleared, so the branch above skips
                    // syncing until a later time is stored.
                    Preferences.Set("lastsync", DateTime.MinValue);
                    // These reads default to true, so a device with none of these keys saved also
                    // takes this branch.
                    if (Preferences.Get("alert", true) ||
                        Preferences.Get("news", true) ||
                        Preferences.Get("test", true))
                    {
                        // If previous preferences show subscriptions then 
                        // Notifications were previously true and now false.
                        // Unsubscribe from all tags.
                        Preferences.Set("alert", false);
                        Preferences.Set("news", false);
                        Preferences.Set("test", false);

                        INotificationManager notificationManager = DependencyService.Get<INotificationManager>();

                        // Re-registration happens only when a device token has been stored, and
                        // the tag list is built from the preferences just cleared.
                        if (Preferences.Get("token", "") != string.Empty)
                        {
                            await notificationManager.RegisterDeviceForNotifications(Preferences.Get("token", ""), NotificationPreferences.NotificationPreferencesToTags());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await Logging.WriteAsync(Constants.LogType.Error, "SyncNotifications Error: " + ex.ToString());
            }
         }

        /// <summary>
        /// Returns true once the whole list is processed even when none was new; false if the list
        /// could not be fetched, or an exception escapes.
        /// </summary>
        public async Task<bool> NotificationTask(DateTime lastSync, bool calledFromPulldown)
        {
            MobileContentClient notificationService;

            try
            {
                int notificationsRead = 0;
                int notificationsStored = 0;

                notificationService = new MobileContentClient();
                // Here the flags default to false, unlike the check above, so an unsaved
                // preference counts as not subscribed.
                var requestIds = await notificationService.GetRequestIdsAsync(lastSync, Preferences.Get("alert", false), 
                    Preferences.Get("news", false), Preferences.Get("test", false));
                // null means the id list could not be fetched; an empty list is a successful sync
                // with nothing new.
                if (requestIds == null)
                {
                    return false;
                }

                notificationsRead = requestIds.Count;
                foreach (var requestId in requestIds)
                {
                    // Ids already stored, deleted ones included, are skipped without another
                    // request.
                    bool notificationExists = await App.Database.NotificationExistsAsync(requestId);

                    if (!notificationExists)
                    {
                        var notification = await notificationService.GetNotification(requestId);

                        // Received is the local arrival time and Sent is the server's creation
                        // time; IsHtml is judged from the content text. A null Content makes
                        // IsHtml throw, which ends the whole sync as a failure.
                        var notificationReceived = new NotificationReceived()
                        {
                            ChannelId = notification.ChannelID,
                            Content = notification.Content,
                            IsDeleted = false,
                            IsHtml = Utilities.IsHtml(notification.Content),
                            IsRead = false,
                            Received = DateTime.Now,
                            RequestId = notification.RequestId,
                            Sent = notification.Created,
                            Title = notification.Title
                        };

                        await App.Database.SaveItemAsync(notificationReceived);
                        notificationsStored += 1;
                    }
                }

                await Logging.WriteAsync(Constants.LogType.Info, $"Notifications read {notificationsRead.ToString()}");
                await Logging.WriteAsync(Constants.LogType.Info, $"Notifications stored {notificationsStored.ToString()}");

                // The sound and the navigation touch the UI, so they are queued to the main
                // thread, and this method returns true without waiting for them.
                if (notificationsStored > 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            DependencyService.Get<INotificationManager>().PlayNotificationSound();
                            await Navigation.NavigateToNotificationHistory();
                        }
                        catch (Exception ex)
                        {
                            await Logging.WriteAsync(Constants.LogType.Error, "Error from task launched by NotificationTask: " + ex.ToString());
                        }
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                await Logging.WriteAsync(Constants.LogType.Error, "NotificationTask Error: " + ex.ToString() + " StackTrace: " + ex.StackTrace);
                return false;
            }
        }
    }
    
}

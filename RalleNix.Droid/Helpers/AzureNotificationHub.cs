/*
 * Registers or removes this device with Azure Notification Hubs, building a new hub client on each
 * call. Register makes a native registration, then a template registration with the same tags, and
 * saves the handle and sync time in preferences. UnRegister removes every registration for a
 * handle and clears both keys. Exceptions are logged, not thrown, so the preferences change only
 * when the hub calls succeed.
 */
using System;
using Android.Content;
using WindowsAzure.Messaging;
using Xamarin.Essentials;
using RalleNix.Helpers;

namespace RalleNix.Droid.Helpers
{
    public class AzureNotificationHub
    {
        public static void Register(string token, string[] tags)
        {
            const string ANDROID_TEMPLATE_NAME = "defaultTemplate";

            try
            {
                var hub = new NotificationHub(Constants.NotificationHubName, Constants.ListenConnectionString, MainActivity.Instance);

                var registration = hub.Register(token, tags);
                // The handle from the registration result, not the token passed in, is used for
                // the template and saved as "pid".
                var pid = registration.PNSHandle;
                hub.RegisterTemplate(pid, ANDROID_TEMPLATE_NAME, Constants.FCMTemplateBody, tags);

                var lastsync = DateTime.Now;
                // Reached only if both hub registrations succeeded; any exception above skips
                // these writes.
                Preferences.Set("pid", pid);
                Preferences.Set("lastsync", lastsync);

                Logging.Write(Constants.LogType.Info, "RegisterNative successful.");
                Logging.Write(Constants.LogType.Info, "PID=" + pid);
                Logging.Write(Constants.LogType.Info, "lastsync=" + lastsync);
            }
            catch (Exception ex)
            {
                Logging.Write(Constants.LogType.Error, "Register: error" + ex);
            }
        }

        public static void UnRegister(string pnsHandle)
        {
            try
            {
                var hub = new NotificationHub(Constants.NotificationHubName, Constants.ListenConnectionString, MainActivity.Instance);

                hub.UnregisterAll(pnsHandle);

                // Both keys are reset only when UnregisterAll did not throw.
                Preferences.Set("pid", string.Empty);
                Preferences.Set("lastsync", DateTime.MinValue);
            }
            catch (Exception ex)
            {
                Logging.Write(Constants.LogType.Error, "UnRegister: error" + ex);
            }
        }
    }
}

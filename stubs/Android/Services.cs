// Stand-in for the AndroidX notification compat library, Firebase Cloud Messaging and the Azure
// Notification Hubs client that the app names. Members the app calls only.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace AndroidX.Core.App
{
    using Android.App;
    using Android.Content;

    public class NotificationManagerCompat
    {
        NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        /// <summary>
        /// The device's notification switch for the app; on unless the user turned it off.
        /// </summary>
        public bool AreNotificationsEnabled() => Phone.NotificationsEnabled;

        /// <summary>
        /// The id is ignored, so a second Notify with the same id cannot replace the first one as
        /// it does on Android.
        /// </summary>
        public void Notify(int id, Notification notification) => Phone.PostNotification(notification);
    }

    public static class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            /// <summary>
            /// The icon and the auto-cancel flag are dropped here, unlike AndroidX, where the
            /// builder keeps both on the notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Notification Build() => notification;
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }
}

namespace WindowsAzure.Messaging
{
    using Android.Content;

    public class Registration
    {
        public string PNSHandle { get; internal set; }
        public string[] Tags { get; internal set; }
    }

    public class TemplateRegistration : Registration
    {
        public string TemplateName { get; internal set; }
        public string Template { get; internal set; }
    }

    /// <summary>
    /// Keeps the device's registrations with the hub and prints each change.
    /// </summary>
    public class NotificationHub
    {
        static readonly List<Registration> registrations = new List<Registration>();

        /// <summary>
        /// The hub path and connection string are ignored and nothing goes to Azure; every instance
        /// shares one static list of registrations.
        /// </summary>
        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
        }

        public Registration Register(string pnsHandle, params string[] tags)
        {
            var registration = new Registration { PNSHandle = pnsHandle, Tags = tags };
            Replace(registration, r => !(r is TemplateRegistration) && r.PNSHandle == pnsHandle);
            Phone.Print($"hub: registered {pnsHandle} tags [{string.Join(",", tags)}]");
            return registration;
        }

        public TemplateRegistration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
        {
            var registration = new TemplateRegistration { PNSHandle = pnsHandle, Tags = tags, TemplateName = templateName, Template = template };
            Replace(registration, r => r is TemplateRegistration t && t.PNSHandle == pnsHandle && t.TemplateName == templateName);
            Phone.Print($"hub: registered template {templateName} for {pnsHandle} tags [{string.Join(",", tags)}]");
            return registration;
        }

        public void UnregisterAll(string pnsHandle)
        {
            lock (registrations)
            {
                registrations.RemoveAll(r => r.PNSHandle == pnsHandle);
            }
            Phone.Print($"hub: unregistered {pnsHandle}");
        }

        static void Replace(Registration registration, Predicate<Registration> old)
        {
            if (string.IsNullOrEmpty(registration.PNSHandle))
                throw new ArgumentException("PNS handle is empty");
            lock (registrations)
            {
                registrations.RemoveAll(old);
                registrations.Add(registration);
            }
        }
    }
}

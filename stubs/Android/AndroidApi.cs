// Stand-in for the Android platform types that the app names (Mono.Android on a phone).
// Members the app calls only; the work is done against this machine through Phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.StandIn;

namespace Android.OS
{
    /// <summary>
    /// Holds no values in this stub, unlike Android's Bundle, which is a key-value store.
    /// </summary>
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Ids are fixed at build time here, so there is nothing to update.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Content
{
    using Android.App;
    using Android.Content.PM;

    public class Context
    {
        public const string NotificationService = "notification";

        public virtual Context ApplicationContext => Application.Context;
        public string PackageName => Phone.Manifest.Root.Attribute("package")?.Value;
        public PackageManager PackageManager { get; } = new PackageManager();

        /// <summary>
        /// This stub returns a new NotificationManager for "notification" and null for every other
        /// name, whereas Android offers many system services.
        /// </summary>
        public object GetSystemService(string name) =>
            name == NotificationService ? new NotificationManager() : null;

        public void StartActivity(Intent intent) => Phone.StartActivity(intent, this as Activity);
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024, UiMode = 512, ScreenLayout = 256, SmallestScreenSize = 2048 }

    public enum PackageInfoFlags { None = 0 }

    public class PackageInfo
    {
        public string VersionName { get; set; }

        [Obsolete("deprecated")]
        public int VersionCode { get; set; }
    }

    public class PackageManager
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        // Reads the version from the app's AndroidManifest.xml, as the installed package reports it.
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var root = Phone.Manifest.Root;
            // Only the app's own package is found here, and a miss throws
            // InvalidOperationException; Android looks up any installed package and throws
            // PackageManager.NameNotFoundException.
            if (root.Attribute("package")?.Value != packageName)
                throw new InvalidOperationException("NameNotFoundException: " + packageName);
#pragma warning disable CS0618
            return new PackageInfo
            {
                VersionName = root.Attribute(android + "versionName")?.Value,
                VersionCode = int.Parse(root.Attribute(android + "versionCode")?.Value ?? "0")
            };
#pragma warning restore CS0618
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : Context
    {
        /// <summary>
        /// The app's one context.
        /// </summary>
        public static Context Context { get; } = new Application();

        public override Context ApplicationContext => this;
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void Finish() => IsFinishing = true;
    }

    public class Service : Context
    {
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public class NotificationChannel
    {
        /// <summary>
        /// The name and importance are dropped in this stub; only the id is kept.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class Notification
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
    }

    public class NotificationManager
    {
        public void CreateNotificationChannel(NotificationChannel channel) => Phone.Channels.Add(channel.Id);
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uriString;

        Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uriString;
    }
}

namespace Android.Media
{
    using Android.Content;

    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4 }

    public class Ringtone
    {
        readonly Android.Net.Uri uri;

        internal Ringtone(Android.Net.Uri uri)
        {
            this.uri = uri;
        }

        /// <summary>
        /// This stub prints a line instead of playing a sound.
        /// </summary>
        public void Play() => Phone.Print($"sound: {uri} plays");
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant() + "_sound");

        public static Ringtone GetRingtone(Context context, Android.Net.Uri uri) => new Ringtone(uri);
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Android.Graphics.Color color)
        {
            Color = color;
        }

        public Android.Graphics.Color Color { get; }

        public override string ToString() => Color.ToString();
    }
}

namespace Android.Views
{
    using Android.Graphics.Drawables;

    public class View
    {
        public Drawable Background { get; private set; } = new Drawable();

        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new ColorDrawable(color);

        public void SetBackground(Drawable background) => Background = background;
    }

    public class ViewGroup : View
    {
    }
}

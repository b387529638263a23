// Stand-in for the Android build of Xamarin.Essentials (the package's own net build throws at run
// time): preferences in a file of the app's data folder, connectivity, the display and the mail
// composer of the device stand-in. Members the app calls only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }
    }

    /// <summary>
    /// Kept in a file beside the app's database, so values survive a restart, as shared preferences do.
    /// </summary>
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(Phone.DataFolder, Phone.PackageFile("preferences.json"));

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => Read(key) is string value ? bool.Parse(value) : defaultValue;

        public static DateTime Get(string key, DateTime defaultValue) =>
            Read(key) is string value ? DateTime.FromBinary(long.Parse(value, CultureInfo.InvariantCulture)) : defaultValue;

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Set(string key, DateTime value) => Write(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        public static void Clear()
        {
            lock (gate)
            {
                File.Delete(FilePath);
            }
        }

        static Dictionary<string, string> Load() =>
            File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        static string Read(string key)
        {
            lock (gate)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        static void Write(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// A phone of 1080 by 1920 pixels at density 3.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 3);
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public static class Email
    {
        /// <summary>
        /// Shows the composed mail as the phone's mail app would, ready to send.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            Phone.Print($"mail to: {string.Join(", ", message.To ?? new List<string>())}");
            Phone.Print($"mail subject: {message.Subject}");
            foreach (var line in (message.Body ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
                Phone.Print($"mail body: {line}");
            return Task.CompletedTask;
        }
    }
}

/*
 * Gives shared code the app version details and stored registration identifiers. The package info
 * is read once in the constructor and reused by the version getters.
 */
using System;
using Android.App;
using Android.Content.PM;
using RalleNix.Interfaces;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(RalleNix.Droid.Dependencies.SettingsInfo))]
namespace RalleNix.Droid.Dependencies
{
    public class SettingsInfo : ISettingsInfo
    {
        private readonly PackageInfo _appInfo;

        public SettingsInfo()
        {
            var context = Application.Context;
            _appInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
        }

        public string GetVersionNumber()
        {
            return _appInfo.VersionName;
        }

        [Obsolete]
        public string GetBuildNumber()
        {
            
            return _appInfo.VersionCode.ToString();
        }

        public string GetPID()
        {
            // Reads the handle that AzureNotificationHub.Register saves; it is empty before any
            // registration and after UnRegister.
            return Preferences.Get("pid", string.Empty);
        }

        public string GetInstallID()
        {
            // Returns an empty string when "installid" has never been stored.
            return Preferences.Get("installid", string.Empty);
        }
    }
}

/*
 * View model for the settings page: three switches stored in Xamarin.Essentials Preferences,
 * read-only version, build and PID text from the platform's ISettingsInfo service, and three
 * commands created in the constructor.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RalleNix.ViewModels.Commands;
using RalleNix.Interfaces;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace RalleNix.ViewModels
{
    public class SettingsPageViewModel : INotifyPropertyChanged
    {
        public NavigateBackCommand NavigateBackCommand { get; set; }
        public SetingsEmailInfoCommand SettingsEmailInfoCommand { get; set; }
        public SettingsUploadLogCommand SettingsUploadLogCommand { get; set; }
        public bool IsCategory1
        {
            // Read straight from Preferences on every get, defaulting to false, so the value
            // survives app restarts and the view model keeps no copy.
            get => Preferences.Get("alert", false);

            set
            {
                // Comparing with the stored value skips both the write and the PropertyChanged
                // event when nothing changes; the other two switches follow the same pattern with
                // their own keys.
                if (IsCategory1 == value) return;

                Preferences.Set("alert", value);

                OnPropertyChanged(nameof(IsCategory1));
            }
        }

        public bool IsCategory2
        {
            get => Preferences.Get("news", false);

            set
            {
                if (IsCategory2 == value) return;

                Preferences.Set("news", value);

                OnPropertyChanged(nameof(IsCategory2));
            }
        }

        public bool IsCategory3
        {
            get => Preferences.Get("test", false);
            set
            {
                if(IsCategory3 == value) return;

                Preferences.Set("test", value);

                OnPropertyChanged(nameof(IsCategory3));
            }
        }

        /// <summary>
        /// The service is resolved twice per read; version 2.1 and build 7 yield "Version: 2.1
        /// Build: 7". Info and PID raise no change events, so a binding reads them when it
        /// attaches.
        /// </summary>
        public string Info => "Version: " + DependencyService.Get<ISettingsInfo>().GetVersionNumber() +
                "    Build: " + DependencyService.Get<ISettingsInfo>().GetBuildNumber();

        public string PID => DependencyService.Get<ISettingsInfo>().GetPID();

        public event PropertyChangedEventHandler PropertyChanged;

        public SettingsPageViewModel()
        {
            NavigateBackCommand = new NavigateBackCommand();
            SettingsEmailInfoCommand = new SetingsEmailInfoCommand();
            SettingsUploadLogCommand = new SettingsUploadLogCommand();            
        }

        private void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

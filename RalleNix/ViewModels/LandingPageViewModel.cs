/*
 * View model for the landing page that exposes settings, history and search commands and an unread
 * count whose setter also decides whether the badge shows.
 */
using RalleNix.ViewModels.Commands;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace RalleNix.ViewModels
{
    public class LandingPageViewModel : INotifyPropertyChanged
    {
        public SettingsCommand SettingsCommand { get; set; }
        public NotificationHistoryCommand NotificationHistoryCommand { get; set; }

        public NavigateSearchCommand NavigateSearchCommand { get; set; }

        private string unreadNotificationCount;
        /// <summary>
        /// Plain auto-property with no notification of its own; the UnreadNotificationCount setter
        /// raises DisplayBadge's change right after updating it.
        /// </summary>
        public bool DisplayBadge { get; set; } 

        public string UnreadNotificationCount
        {
            get => unreadNotificationCount;
            set
            {
                // An equal string returns early, so repeating the same count raises no events.
                if (unreadNotificationCount != value)
                {
                    unreadNotificationCount = value;
                    // Convert.ToInt32 gives 0 for null, so "3" or the capped "99+" show the badge
                    // while "0" or null hide it.
                    DisplayBadge = Convert.ToInt32(unreadNotificationCount?.TrimEnd('+')) > 0;                    
                    OnPropertyChanged(nameof(UnreadNotificationCount));
                    OnPropertyChanged(nameof(DisplayBadge));
                }
            }
        }

        public LandingPageViewModel()
        {
            SettingsCommand = new SettingsCommand();
            // The history command is given this view model, unlike the settings and search
            // commands, which take no arguments.
            NotificationHistoryCommand = new NotificationHistoryCommand(this);
            NavigateSearchCommand = new NavigateSearchCommand();
            
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

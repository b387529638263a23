/*
 * View model for one notification's detail page: the constructor creates the delete and back
 * commands and stores the notification, and HtmlUrl, FormattedReceived and
 * DisplayNotificationContentLabel are derived from that notification each time they are read.
 * DeleteNotification removes a notification from App.Database without changing the view model's
 * own state.
 */
using RalleNix.Models;
using RalleNix.ViewModels.Commands;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace RalleNix.ViewModels
{
    public class NotificationDetailsViewModel : INotifyPropertyChanged
    {
        private string htmlUrl;
        private NotificationReceived notificationReceived;

        public NavigateBackCommand NavigateBackCommand { get; set; }

        public NotificationDetailsViewModel(NotificationReceived notification)
        {
            NotificationDeleteCommand = new NotificationDeleteCommand(this);
            NavigateBackCommand = new NavigateBackCommand();

            // The setter ignores null, so a null argument leaves NotificationReceived null, and
            // reading HtmlUrl then throws because it dereferences it.
            NotificationReceived = notification;
        }

        public string HtmlUrl
        {
            // Built on each read from the constant server address, "Details/" and the
            // notification's RequestId; a RequestId of 42 ends the URL in "Details/42".
            get => Helpers.Constants.URL_MOBILE_CONTENT_SERVER + "Details/" + NotificationReceived.RequestId;

            set
            {
                if (value != null)
                {
                    htmlUrl = Uri.UnescapeDataString(value);
                    OnPropertyChanged(nameof(HtmlUrl));
                }
            }
        }

        public string FormattedReceived
        {
            get
            {
                // ChannelId is cast to the Constants.Channel enum, so ToString shows the member
                // name, or the bare number if no member has that value.
                if (NotificationReceived != null) return "Sent at " + NotificationReceived.Sent.ToString() + " on " + ((Helpers.Constants.Channel)NotificationReceived.ChannelId).ToString();
                return string.Empty;
            }
        }

        public bool DisplayNotificationContentLabel
        {
            get { return NotificationReceived == null || !NotificationReceived.IsHtml;  }
        }

        public NotificationDeleteCommand NotificationDeleteCommand { get; set; }

        public NotificationReceived NotificationReceived
        {
            get => notificationReceived;
            set
            {
                if (value != null)
                {
                    notificationReceived = value;
                    OnPropertyChanged(nameof(NotificationReceived));
                }
            }
        }

        public async Task DeleteNotification(NotificationReceived notification)
        {                                            
            await App.Database.DeleteItemAsync(notification);  
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

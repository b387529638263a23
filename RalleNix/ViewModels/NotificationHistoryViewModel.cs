/*
 * View model for the notification history list. UpdateNotifications reloads notifications from
 * App.Database into the one ObservableCollection created in the constructor, while
 * DeleteNotification and MarkNotificationUnread change only the database, so the list shows their
 * effect only after the next UpdateNotifications call. Choosing an item through OneItemSelected
 * runs NotificationSelectedCommand with that item.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using RalleNix.ViewModels.Commands;
using RalleNix.Models;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace RalleNix.ViewModels
{
    public class NotificationHistoryViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<NotificationReceived> notificationsReceived;
        private NotificationReceived notificationReceived;
        private NotificationReceived oneItemSelected;

        public NavigateBackCommand NavigateBackCommand { get; set; }

        public NotificationSelectedCommand NotificationSelectedCommand { get; set; }


        public ObservableCollection<NotificationReceived> NotificationsReceived
        {
            get => notificationsReceived;
            set
            {
                notificationsReceived = value;
                OnPropertyChanged(nameof(NotificationsReceived));
            }
        }

        public NotificationReceived NotificationReceived
        {
            get => notificationReceived;
            set
            {
                notificationReceived = value;
                OnPropertyChanged(nameof(NotificationReceived));
            }
        }

        /// <summary>
        /// Executes the command only when the selection changes to a non-null item; setting it back
        /// to null raises the change without executing, which lets the same item be chosen again
        /// afterwards.
        /// </summary>
        public NotificationReceived OneItemSelected
        {
            get => oneItemSelected;
            set
            {
                if (oneItemSelected != value)
                {
                    oneItemSelected = value;

                    OnPropertyChanged(nameof(OneItemSelected));

                    if (oneItemSelected != null)
                    {
                        NotificationSelectedCommand.Execute(oneItemSelected);
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public NotificationHistoryViewModel()
        {
            // The selection command is created here, before any binding can set OneItemSelected,
            // whose setter calls it.
            NotificationSelectedCommand = new NotificationSelectedCommand(this);
            NavigateBackCommand = new NavigateBackCommand();

            NotificationsReceived = new ObservableCollection<NotificationReceived>();
        }

        public async Task UpdateNotifications()
        {
            var notificationsListFromDb = await App.Database.GetItemsAsync();           

            // A null result leaves the current list as it was; otherwise the same collection
            // instance is cleared and refilled, so bound lists get per-item change events instead
            // of a new collection.
            if (notificationsListFromDb != null)
            {
                NotificationsReceived.Clear();

                foreach (NotificationReceived notification in notificationsListFromDb)
                {
                    NotificationsReceived.Add(notification);
                }
            }

            // Raised even when nothing was reloaded.
            OnPropertyChanged(nameof(NotificationsReceived));
        }

        public async Task DeleteNotification(NotificationReceived notificationToDelete)
        {
            await App.Database.DeleteItemAsync(notificationToDelete);            
        }

        public async Task MarkNotificationUnread(NotificationReceived notificationToDelete)
        {
            await App.Database.MarkItemUnreadAsync(notificationToDelete);
        }
    }
}

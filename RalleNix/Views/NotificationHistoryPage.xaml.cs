using System;

using RalleNix.Models;
using RalleNix.ViewModels;
using RalleNix.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalleNix.Interfaces;
using RalleNix.Helpers;
using RalleNix.ViewModels.Converters;

namespace RalleNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationHistoryPage : ContentPage
    {
        readonly NotificationHistoryViewModel viewModel;
        readonly INotificationManager service;
        public NotificationHistoryPage()
        {
            InitializeComponent();
            viewModel = new NotificationHistoryViewModel();
            service = DependencyService.Get<INotificationManager>();           
            BindingContext = viewModel;
        }

        protected async override void OnAppearing()
        {
            // The data is loaded first, because UpdateControls picks what to show from the loaded
            // count.
            await viewModel.UpdateNotifications();
            UpdateControls();
            base.OnAppearing();
        }


       
        private void UpdateControls()
        {
            // Refreshes the badges as well, so every reload also updates the unread count.
            service.UpdateNotificationsBadges();
            // With no notifications the empty-list label replaces the list.
            if (viewModel.NotificationsReceived.Count == 0)
            {
                noNotificationsLabel.IsVisible = true;
                notificationsReceivedListView.IsVisible = false;
            }
            else
            {
                noNotificationsLabel.IsVisible = false;
                notificationsReceivedListView.IsVisible = true;
            }
        }

        async void Delete_Clicked(object sender, EventArgs e)
        {
            var item = (MenuItem)sender;
            var notification = (NotificationReceived)item.CommandParameter;

           // Reloaded after the change so the list, the visibility and the badge match the
           // database.
           await viewModel.DeleteNotification(notification);
           await viewModel.UpdateNotifications();
            UpdateControls();
        }

        async void MarkUnread_Clicked(object sender, EventArgs e)
        {
            var item = (MenuItem)sender;
            var notification = (NotificationReceived)item.CommandParameter;
           await viewModel.MarkNotificationUnread(notification);
           await viewModel.UpdateNotifications();
            UpdateControls();

        }



        async void NotificationsReceivedListView_Refreshing(object sender, EventArgs e)
        {
            Synchronize sync = new Synchronize();
            sync.SyncNotifications(true);
            await viewModel.UpdateNotifications();
            UpdateControls();


            // The list keeps showing its refresh indicator until IsRefreshing is set back to
            // false.
            notificationsReceivedListView.IsRefreshing = false;


        }
    }
}

/*
 * Shows the landing tiles and keeps their unread badge current: each appearance asks the platform
 * notification manager to refresh badges, and the count arrives through MessagingCenter into the
 * view model. Picking a tile navigates through Shell and wraps web addresses in the in-app web
 * page.
 */
using RalleNix.Interfaces;
using RalleNix.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalleNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage
    {
        readonly LandingPageViewModel viewModel;

        public LandingPage()
        {
            InitializeComponent();
            viewModel = new LandingPageViewModel();
            BindingContext = viewModel;

            // The platform sends the unread count whenever the badges are updated.
            MessagingCenter.Subscribe<object, string>(this, "UpdateUnreadNotificationsBadges", (sender, count) =>
            {
                viewModel.UnreadNotificationCount = count;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<INotificationManager>().UpdateNotificationsBadges();
        }

        /// <summary>
        /// A tile's Url is either a Shell route ("///service", "emergencypage") or a web address.
        /// </summary>
        async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null or non-Item selection returns here, including the one raised by clearing
            // SelectedItem below.
            if (!(e.CurrentSelection.FirstOrDefault() is Models.Item item))
                return;

            if (item.Url.StartsWith("http"))
            {
                await Shell.Current.GoToAsync($"webpage?url={Uri.EscapeDataString(item.Url)}");
            }
            else
            {
                await Shell.Current.GoToAsync(item.Url);
            }

            // Unselect the UI
            cvMain.SelectedItem = null;
        }
    }
}

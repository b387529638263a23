/*
 * Shows the details of one stored notification. The id comes from the Shell query or the
 * constructor, and OnAppearing loads that record into a view model, marks it read, saves it and
 * refreshes badges. The embedded HTML view keeps its first page inline and opens any later link in
 * a modal WebPage. Navigation events toggle the activity indicator.
 */
using RalleNix.Models;
using RalleNix.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using RalleNix.Interfaces;

namespace RalleNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(ItemId), "itemid")]
    public partial class NotificationDetailsPage : ContentPage
    {
        private NotificationDetailsViewModel viewModel;
        string initialUrl;
        string itemid;

        public NotificationDetailsPage()
        {
            InitializeComponent();
            HtmlContent.NavigateEvent += ToggleActivityIndicator;
        }

        public NotificationDetailsPage(string itemId)
        {
            // The id is set before InitializeComponent. A null id is ignored, so SetBindingContext
            // leaves viewModel unset.
            ItemId = itemId;
            InitializeComponent();
            HtmlContent.NavigateEvent += ToggleActivityIndicator;
        }

        public string ItemId
        {
            get
            {
                return itemid;
            }
            set
            {
                if (value != null)
                {
                    // Query values arrive URI-escaped and are unescaped here before being parsed
                    // as a number.
                    itemid = Uri.UnescapeDataString(value);
                }
            }
        }

        protected override async void OnAppearing()
        {
            await SetBindingContext();

            // Only an unread notification is saved, so reopening a read one causes no database
            // write and no badge update.
            if (!viewModel.NotificationReceived.IsRead)
            {
                viewModel.NotificationReceived.IsRead = true;
                await App.Database.SaveItemAsync(viewModel.NotificationReceived);

                DependencyService.Get<INotificationManager>().UpdateNotificationsBadges();
            }

            base.OnAppearing();
        }

        public async void HtmlContent_Navigating(object sender, WebNavigatingEventArgs args)
        {
            ToggleActivityIndicator(true);

            // The first navigation is the page's own content, so its URL is remembered; any later
            // navigation to a different URL is cancelled and opened modally instead.
            if (initialUrl == null)
            {
                initialUrl = args.Url;
            }
            else if (args.Url != initialUrl)
            {
                args.Cancel = true;
                await Shell.Current.Navigation.PushModalAsync(new WebPage(Uri.EscapeDataString(args.Url)), true);
            }
        }

        async Task SetBindingContext()
        {
            if (itemid != null)
            {
                // Convert.ToInt32 throws FormatException for a non-numeric id.
                NotificationReceived notificationReceived = await App.Database.GetItemAsync(Convert.ToInt32(itemid));

                viewModel = new NotificationDetailsViewModel(notificationReceived);
                BindingContext = viewModel;
            }
        }

        void ToggleActivityIndicator(bool state)
        {
            // When the view model shows the content as a label, the indicator is left unchanged.
            if (!viewModel.DisplayNotificationContentLabel)
            {
                activity.IsRunning = state;
                activity.IsEnabled = state;
                activity.IsVisible = state;
            }
        }
    }
}

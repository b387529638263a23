/*
 * Runs a settings page where switches pick notification channels, and changing any of them
 * registers the device again with tags built from the saved preferences. The switch handlers are
 * attached only while the page is showing, and turning on the switches again is skipped when
 * notifications are not permitted. Quick taps on two buttons reveal hidden controls: a test
 * channel switch and the log upload and email options. The log upload runs a command and reports
 * how it went in an alert.
 */
using RalleNix.Helpers;
using RalleNix.Interfaces;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static RalleNix.Helpers.Constants;

namespace RalleNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Resolved once per page and used for both registering the device and checking permission.
        /// </summary>
        readonly INotificationManager service = DependencyService.Get<INotificationManager>();
        readonly string settingsMessage = String.Empty;
        /// <summary>
        /// Longest gap allowed between taps that still counts toward a tap sequence.
        /// </summary>
        readonly int maxDelayMilliseconds = 300;
        DateTime lastClickedInfo = DateTime.MinValue;
        DateTime lastClickedUnhide = DateTime.MinValue;
        bool firstRegistration = false;
        int infoClickCount = 0;
        int unhideClickCount = 0;

        public SettingsPage()
        {
            // On platforms other than Android and iOS, settingsMessage keeps its empty default.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    settingsMessage = "In additions to selecting one or more notification channels, Notifications must be enabled for Northwind Civic App in Settings to receive push notifications.";
                    break;
                case Device.iOS:
                    settingsMessage = "In additions to selecting one or more notification channels, Allow Notifications must be turned on for Northwind Civic App in iOS Settings > Notifications to receive push notifications.";
                    break;
            }
            InitializeComponent();
            BindingContext = new ViewModels.SettingsPageViewModel();
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                Logging.Write(LogType.Info, $"Switch_Toggled: call stack={new System.Diagnostics.StackTrace()}");

                // The flag is true only on the first toggle ever, because the stored preference
                // defaults to true and is then saved as false.
                firstRegistration = false;
                if (Preferences.Get("firstRegistration", true))
                {
                    firstRegistration = true;
                    Preferences.Set("firstRegistration", false);
                }

                // Every toggle registers the device again with the full tag set, so adding or
                // removing channels both go through this one call.
                service.RegisterDeviceForNotifications(Preferences.Get("pid", string.Empty), NotificationPreferences.NotificationPreferencesToTags());

                // No permission alert is shown on the first registration, so a user is not warned
                // before they have been asked.
                if (!service.NotificationsPermited() && !firstRegistration)
                {
                    DisplayAlert("Push Notifications", settingsMessage, "OK");
                }
            }
            catch (Exception ex)
            {
                Logging.Write(LogType.Error, $"Switch_Toggled: error{ex}");
            }
        }

        protected override void OnAppearing()
        {
            infoClickCount = 0;
            unhideClickCount = 0;
            // Switches are turned off before the handlers are attached, so these changes do not
            // trigger a registration.
            if (!service.NotificationsPermited())
            {
                sIsCategory1.IsToggled = false;
                sIsCategory2.IsToggled = false;
                sIsCategory3.IsToggled = false;
            }
            sIsCategory1.Toggled += Switch_Toggled;
            sIsCategory2.Toggled += Switch_Toggled;
            sIsCategory3.Toggled += Switch_Toggled;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Handlers are removed here so that the next appearance does not attach them a second
            // time.
            sIsCategory1.Toggled -= Switch_Toggled;
            sIsCategory2.Toggled -= Switch_Toggled;
            sIsCategory3.Toggled -= Switch_Toggled;
            base.OnDisappearing();
        }

        private void UnhideTest_Pressed(object sender, EventArgs e)
        {
            // The first tap starts a sequence without checking the time; the counts go back to
            // zero each time the page appears.
            if (unhideClickCount == 0)
            {
                unhideClickCount++;
            }
            else if (lastClickedUnhide >= DateTime.Now.AddMilliseconds(-maxDelayMilliseconds))
            {
                unhideClickCount++;
                if (unhideClickCount == 4)
                {
                    lblTest.IsVisible = true;
                    sIsCategory3.IsVisible = true;
                    UnhideTest.IsEnabled = false;
                }
            }
            else
            {
                // A slow tap starts a new sequence and counts as its first tap.
                unhideClickCount = 1;
            }
            lastClickedUnhide = DateTime.Now;
        }

        private void Info_Pressed(object sender, EventArgs e)
        {
            if (infoClickCount == 0)
            {
                infoClickCount++;
            }
            else if (lastClickedInfo >= DateTime.Now.AddMilliseconds(-maxDelayMilliseconds))
            {
                infoClickCount++;
                if (infoClickCount == 3)
                {
                    UploadLog.IsVisible = true;
                    EmailInfo.IsVisible = true;
                    Info.IsEnabled = false;
                }
            }
            else
            {
                infoClickCount = 1;
            }
            lastClickedInfo = DateTime.Now;
        }

        private void UploadLog_Pressed(object sender, EventArgs e)
        {
            try
            {
                ViewModels.Commands.SettingsUploadLogCommand command = new ViewModels.Commands.SettingsUploadLogCommand();
                command.Execute(null);
                DisplayAlert("Upload Log", "Your log has been sent", "Ok");
            }
            catch (Exception ex)
            {
                DisplayAlert("Upload Log", "There was a problem sending your log file", "Ok");
                Logging.Write(LogType.Error, $"UploadLog_Pressed: error{ex}");
            }
        }
    }
}

/*
 * Sets up the app's navigation shell by registering named routes for detail pages and binding the
 * shell to itself. When the user switches tabs, it messages listeners to reload the base URL for
 * three tabs, and it unwinds every tab's pushed pages back to its root.
 */
using RalleNix.Views;
using System.Collections.Generic;
using Xamarin.Forms;

namespace RalleNix
{
    public partial class AppShell : Shell
    {
        public Shell ShellMS { get; set; }
        public AppShell()
        {
            InitializeComponent();
            this.BindingContext = this;
            RegisterRoutes();
            this.ShellMS = this;
        }

        // Add a route here so it can be pushed into the stack.
        private void RegisterRoutes()
        {
            // Each name is what a GoToAsync call must use to push that page.
            Routing.RegisterRoute("emergencypage", typeof(EmergencyPage));
            Routing.RegisterRoute("notificationhistorypage", typeof(NotificationHistoryPage));
            Routing.RegisterRoute("notificationdetailspage", typeof(NotificationDetailsPage));
            Routing.RegisterRoute("webpage", typeof(WebPage));
            Routing.RegisterRoute("settingspage", typeof(SettingsPage));

        }

        // Pop any pages beyond the root if tabbing away then back.
        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            base.OnNavigating(args);

            // Only tab switches reach this block; pushes and pops inside a tab are ignored.
            if (args.Source == ShellNavigationSource.ShellSectionChanged)
            {
                if (args.Target.Location.OriginalString == "//tabs/contact" ||
                    args.Target.Location.OriginalString == "//tabs/locate" ||
                    args.Target.Location.OriginalString == "//tabs/stream")
                {
                    MessagingCenter.Send<object>(this, "ReloadBaseURL");
                }
                foreach (ShellSection item in tbTabs.Items)
                {
                    // A count above one means pages were pushed beyond the root. The pop is not
                    // awaited, so navigation goes on while it runs.
                    if (item?.Stack?.Count > 1)
                        item.Stack[1].Navigation.PopToRootAsync();
                }
            }
        }
    }
}

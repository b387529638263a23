using RalleNix.Data;
using RalleNix.Helpers;
using RalleNix.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalleNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        static NotificationDatabase database;

        /// <summary>
        /// Base address of the item backend that AzureDataStore calls.
        /// </summary>
        public static string AzureBackendUrl { get; set; } = "http://localhost:5000";

        /// <summary>
        /// One database for the whole app, opened on first use.
        /// </summary>
        public static NotificationDatabase Database
        {
            get
            {
                if (database == null)
                {
                    database = new NotificationDatabase();
                }
                return database;
            }
        }

        public App()
        {
            InitializeComponent();

            DependencyService.Register<MockDataStore>();
            MainPage = new AppShell();
        }

        protected override void OnStart()
        {
            // The install id is made once and kept for the life of the install.
            if (Preferences.Get("installid", string.Empty) == string.Empty)
            {
                Preferences.Set("installid", Guid.NewGuid().ToString());
            }

            Logging.CleanLogFile();
            new Synchronize().SyncNotifications(false);
        }

        protected override void OnResume()
        {
            new Synchronize().SyncNotifications(false);
        }
    }
}

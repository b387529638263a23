/*
 * Shows a web address in a web view and shows a busy indicator while pages load. The address comes
 * escaped from a "url" query parameter or a constructor argument, and the first non-null one seen
 * in OnAppearing becomes baseUrl. Each appearance points the view back to baseUrl if it shows
 * something else. A "ReloadBaseURL" message reloads baseUrl. On Android, the indicator also
 * follows the Navigating and Navigated events.
 */
using RalleNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalleNix.CustomControls;
using RalleNix.Helpers;
using System;
using static RalleNix.CustomControls.CustomWebView;

namespace RalleNix.Views
{

    [QueryProperty(nameof(Url), "url")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                // A null value is ignored, so the last address stays. Otherwise percent escapes
                // are decoded, so "a%20b" becomes "a b".
                if (value!=null) 
                { url= System.Uri.UnescapeDataString(value); }                
            }
        }

        bool subscribed;
        string url;
        private string baseUrl = string.Empty;
        public WebPage()
        {
            InitializeComponent();
            Initialize(); 
        }
        public WebPage(string arg)
        {
            Url = arg;
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            WebViewControl.NavigateEvent += ToggleActivityIndicator;
            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                WebViewControl.Navigating += WebViewControl_Navigating;
                WebViewControl.Navigated += WebViewControl_Navigated;
            } 
            BindingContext = new WebPageViewModel();

            if (!subscribed)
            {
                Subscribe();
            }
        }

        protected override void OnAppearing()
        {
            // baseUrl is only taken while it is still empty, so a later change to Url does not
            // replace it.
            if(baseUrl==string.Empty && Url != null)
            { baseUrl = Url; }
            // A missing source, or one that is not a UrlWebViewSource, gives null, which forces a
            // reset. Pointing back only when the address differs avoids reloading a page that is
            // already showing.
            if ((WebViewControl.Source as UrlWebViewSource)?.Url != baseUrl )
            {
                WebViewControl.Source = baseUrl;
            }
            base.OnAppearing();
        }

        private void WebViewControl_Navigating(object sender, WebNavigatingEventArgs e)
        {
            ToggleActivityIndicator(true);
        }

        private void WebViewControl_Navigated(object sender, WebNavigatedEventArgs e)
        {
            
            ToggleActivityIndicator(false);
        }

        void ToggleActivityIndicator(bool state)
        {
            activity.IsRunning = state;
            activity.IsEnabled= state;
            activity.IsVisible= state;
        }

        private void Subscribe()
        {
            Logging.Write(Constants.LogType.Info, string.Format("Subscribe: call stack={0}", new System.Diagnostics.StackTrace()));
            // Until baseUrl has been set, the message is ignored.
            MessagingCenter.Subscribe<object>(this, "ReloadBaseURL", (sender) => {
                if (baseUrl != string.Empty) 
                { 
                    WebViewControl.Source = new UrlWebViewSource { Url = baseUrl }; 
                }
            });
            // The flag stops Initialize from adding a second handler for the same page.
            subscribed = true;
        }
    }
}

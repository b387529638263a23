/*
 * A WebView whose CallNavigate method passes a boolean flag on to every NavigateEvent subscriber.
 */
using Xamarin.Forms;

namespace RalleNix.CustomControls
{
    public class CustomWebView : WebView
    {
        public delegate void NavigateDel(bool flag);
        public event NavigateDel NavigateEvent;

        public void CallNavigate(bool flag)
        {
            NavigateEvent(flag);
        }

    }
}

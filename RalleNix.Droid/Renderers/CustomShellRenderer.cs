/*
 * Makes tapping the already-selected Shell tab pop that tab's stack back to its root page. The
 * shell renderer returns the custom item renderer for every shell item.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(RalleNix.AppShell), typeof(RalleNix.Droid.Renderers.CustomShellRenderer))]
namespace RalleNix.Droid.Renderers
{
    public class CustomShellItemRenderer : ShellItemRenderer
    {
        public CustomShellItemRenderer(IShellContext shellContext)
            : base(shellContext)
        {
        }

        protected override void OnTabReselected(ShellSection shellSection)
        {
            // The pop runs on the UI thread because page navigation must happen there.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await shellSection?.Navigation.PopToRootAsync();
            });
        }
    }

    class CustomShellRenderer : ShellRenderer
    {
        public CustomShellRenderer(Context context) : base(context)
        {
        }

        protected override IShellItemRenderer CreateShellItemRenderer(ShellItem shellItem) => new CustomShellItemRenderer(this);
    }
}

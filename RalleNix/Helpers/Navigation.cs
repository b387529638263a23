/*
 * Moves the Shell to the notification history page, with a static flag that blocks overlapping
 * requests: a call made while another is still navigating returns at once and does nothing. Errors
 * are logged, not rethrown.
 */
using RalleNix.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RalleNix.Helpers
{
    public class Navigation
    {
        /// <summary>
        /// Guard flag; reset after the navigation ends, or fails.
        /// </summary>
        private static bool Navigating { get; set; }

        public  static async Task NavigateToNotificationHistory()
        {
            try
            {
                if (!Navigating)
                {
                    Navigating = true;
                    // Reads the page shown in the current Shell section. Any null link in the
                    // chain yields null, which skips the removal below.
                    var currentPage = ((IShellSectionController)Xamarin.Forms.Shell.Current?.CurrentItem?.CurrentItem)?.PresentedPage;
                    bool animate = true;

                    // If history is already showing, that copy is removed first and the new one
                    // appears without animation.
                    if (currentPage is NotificationHistoryPage)
                    {
                        Shell.Current.Navigation.RemovePage(currentPage);
                        animate = false;
                    }

                    // Push the view to the shell
                    await Shell.Current.GoToAsync("//home/notificationhistorypage", animate);
                    Navigating = false;
                }
            }
            catch (Exception ex)
            {
                Navigating = false;
                await Logging.WriteAsync(Constants.LogType.Error, "NavigateToNotificationHistory Error: " + ex.ToString());
            }
        }
    }
}

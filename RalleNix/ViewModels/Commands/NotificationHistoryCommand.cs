/*
 * Always-enabled command that moves Shell to the notification history page under the home route,
 * with animation.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace RalleNix.ViewModels.Commands
{
    public class NotificationHistoryCommand : ICommand
    {
        private LandingPageViewModel viewModel;
        public NotificationHistoryCommand(LandingPageViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        #region ICommand Members

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter)
        {
            // The leading // makes this an absolute route, so Shell replaces the navigation stack
            // rather than pushing onto it.
            await Shell.Current.GoToAsync("//home/notificationhistorypage", true);
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}

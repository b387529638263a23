/*
 * Command for the notification detail page: it deletes the given notification through the view
 * model, refreshes the badges, then leaves the page.
 */
using RalleNix.Interfaces;
using RalleNix.Models;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace RalleNix.ViewModels.Commands
{
    public class NotificationDeleteCommand : ICommand
    {
        private readonly NotificationDetailsViewModel viewModel;

        public NotificationDeleteCommand(NotificationDetailsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        #region ICommand Members

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// The order matters: the badges are refreshed only after the delete finishes, so the count
        /// no longer includes the deleted item, and the page is popped last. The parameter must be
        /// a NotificationReceived, or the cast throws.
        /// </summary>
        public async void Execute(object parameter)
        {
            NotificationReceived selectedNotification = (NotificationReceived)parameter;
            await viewModel.DeleteNotification(selectedNotification);
            DependencyService.Get<INotificationManager>().UpdateNotificationsBadges();
            await Xamarin.Forms.Shell.Current.Navigation.PopAsync();
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}

/*
 * Opens the detail page for a tapped notification, passing its database ID in the query.
 */
using RalleNix.Models;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace RalleNix.ViewModels.Commands
{
    public class NotificationSelectedCommand : ICommand
    {
        private readonly NotificationHistoryViewModel viewModel;

        public NotificationSelectedCommand(NotificationHistoryViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        #region ICommand Members

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter)
        {
            NotificationReceived selectedNotification = (NotificationReceived)parameter;
            // This relative route is pushed onto the current stack. A notification with ID 42
            // gives "notificationdetailspage?itemid=42". The parameter must be a
            // NotificationReceived, or the cast throws.
            await Shell.Current.GoToAsync($"notificationdetailspage?itemid={selectedNotification.ID}", true);
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}

/*
 * Command that keeps the NotificationDetailsViewModel it was built with and reports itself enabled
 * only when its command parameter is a non-null notification.
 */
using RalleNix.Models;
using RalleNix.ViewModels;
using System;
using System.Windows.Input;

namespace RalleNix.ViewModel.Commands
{
    public class NotificationUpdateCommand : ICommand
    {
        public NotificationDetailsViewModel ViewModel { get; set; }

        public NotificationUpdateCommand(NotificationDetailsViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter)
        {
            // A null parameter casts to null without error, so the command stays disabled until
            // the binding supplies an item.
            if ((NotificationReceived) parameter == null)
            {
                return false;
            }

            return true;
        }

        public void Execute(object parameter)
        {
            NotificationReceived NotificationCurrent = (NotificationReceived) parameter;
        }
    }
}

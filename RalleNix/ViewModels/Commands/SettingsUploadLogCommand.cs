/*
 * Reads the stored log entries from App.Database and hands them to MobileContentClient for upload.
 * CanExecute returns false while inProgress is set.
 */
using RalleNix.Helpers;
using System;
using System.Windows.Input;

namespace RalleNix.ViewModels.Commands
{
    public class SettingsUploadLogCommand : ICommand
    {
        bool inProgress;

        public bool CanExecute(object parameter) => !inProgress;

        public async void Execute(object parameter)
        {
            inProgress = true;
            MobileContentClient client = new MobileContentClient();
            client.UploadLogItemsAsync(await App.Database.GetLogItemsAsync());
            inProgress = false;
        }

        public event EventHandler CanExecuteChanged;
    }
}

/*
 * Always-enabled command that moves Shell to the settings page through an absolute route under
 * home.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace RalleNix.ViewModels.Commands
{
    public class SettingsCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter)
        {
            await Shell.Current.GoToAsync("//home/settingspage");
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}

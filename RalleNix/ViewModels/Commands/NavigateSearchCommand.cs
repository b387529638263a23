/*
 * Always-enabled command that opens the search address through the Shell "webpage" route.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace RalleNix.ViewModels.Commands
{
    public class NavigateSearchCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public NavigateSearchCommand(){}

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The address is escaped so its own slashes and colon stay inside the single url query
        /// value.
        /// </summary>
        public async void Execute(object parameter)
        {
            // Search page.
            await Shell.Current.GoToAsync("webpage?url=" + Uri.EscapeDataString("https://www.publicinfo.example/search"));
        }
    }
}

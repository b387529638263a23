/*
 * Always-enabled command that pops the top page off the current Shell navigation stack and ignores
 * its parameter.
 */
using System;
using System.Windows.Input;

namespace RalleNix.ViewModels.Commands
{
    public class NavigateBackCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public NavigateBackCommand(){}
        

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            await Xamarin.Forms.Shell.Current.Navigation.PopAsync();
        }        
    }
}

/*
 * View model whose only bindable member is NavigateBackCommand, created once in the constructor so
 * the page's back control can bind to it.
 */
using RalleNix.ViewModels.Commands;
using System.ComponentModel;

namespace RalleNix.ViewModels
{
    class EmergencyPageViewModel : INotifyPropertyChanged
    {
        public NavigateBackCommand NavigateBackCommand { get; set; }

        public EmergencyPageViewModel()
        {
            NavigateBackCommand = new NavigateBackCommand();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

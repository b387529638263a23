/*
 * Lists emergency items; a tap opens the webpage route with the item's Url escaped as its url
 * value, then clears the selection.
 */
using RalleNix.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalleNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmergencyPage : ContentPage
    {
        public EmergencyPage()
        {
            InitializeComponent();
            BindingContext = new EmergencyPageViewModel();
        }

        async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection fires this handler again with an empty selection, which stops
            // here.
            if (!(e.CurrentSelection.FirstOrDefault() is Models.Item item))
                return;

            await Shell.Current.GoToAsync($"webpage?url={Uri.EscapeDataString(item.Url)}");

            // Unselect the UI
            cvEmergency.SelectedItem = null;
        }
    }
}

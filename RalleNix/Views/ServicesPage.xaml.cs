/*
 * Sizes the services list to the screen height whenever the page appears, and opens a tapped
 * item's URL on the webpage route, then clears the selection.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;

namespace RalleNix.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ServicesPage : ContentPage
  {
    public ServicesPage()
    {
      InitializeComponent();
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      // MainDisplayInfo.Height is in physical pixels; divided by Density it gives device-independent units.
      cvServices.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
    }

    async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Clearing the selection raises this event again with nothing selected, so that pass returns
      // here.
      if (!(e.CurrentSelection.FirstOrDefault() is Models.Item item))
        return;

      // Escaping stops characters like & or ? in the URL from splitting the query string.
      await Shell.Current.GoToAsync($"webpage?url={Uri.EscapeDataString(item.Url)}");

      // Unselect the UI
      cvServices.SelectedItem = null;
    }
  }
}

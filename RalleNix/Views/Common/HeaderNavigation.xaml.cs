/*
 * Code-behind for a reusable header view; the constructor only loads its compiled XAML through
 * InitializeComponent.
 */
using RalleNix.ViewModels;
using RalleNix.ViewModels.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalleNix.Views.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderNavigation : ContentView
    {

        public HeaderNavigation()
        {
            InitializeComponent();
        }
    }
}

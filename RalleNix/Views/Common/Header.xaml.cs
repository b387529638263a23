/*
 * Provides a reusable header view whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalleNix.Views.Common
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Header : ContentView
	{
		public Header ()
		{
			InitializeComponent ();
		}
	}
}

/*
 * Code-behind for a resource dictionary filled from its paired, compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalleNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Global : ResourceDictionary
    {
        public Global()
        {
            // Skipping this call leaves the dictionary without its XAML-declared entries.
            InitializeComponent();
        }
    }
}

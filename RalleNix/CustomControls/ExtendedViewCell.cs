/*
 * A ViewCell that carries a SelectedBackgroundColor, defaulting to Color.Default, and stores it
 * through the bindable property system so XAML or a binding can set it.
 */
using Xamarin.Forms;

namespace RalleNix.CustomControls
{
    public class ExtendedViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(ExtendedViewCell), Color.Default);

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }
    }
}

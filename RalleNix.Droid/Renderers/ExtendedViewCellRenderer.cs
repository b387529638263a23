/*
 * Gives ExtendedViewCell a selected background color on Android. When the native view is created,
 * its original background is captured. Each IsSelected change then alternates between
 * SelectedBackgroundColor and that saved drawable. The state is kept per renderer instance.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using RalleNix.CustomControls;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(ExtendedViewCell), typeof(RalleNix.Droid.Renderers.ExtendedViewCellRenderer))]
namespace RalleNix.Droid.Renderers
{
    public class ExtendedViewCellRenderer : ViewCellRenderer
    {
        View _cellCore;
        Drawable _unselectedBackground;
        bool _selected;

        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context)
        {
            _cellCore = base.GetCellCore(item, convertView, parent, context);

            // Resets the toggle for each new or recycled view so it starts in the unselected state
            // along with the captured background.
            _selected = false;
            _unselectedBackground = _cellCore.Background;

            return _cellCore;
        }

        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnCellPropertyChanged(sender, args);

            if (args.PropertyName == "IsSelected")
            {
                // The selected state is flipped rather than read from the cell: the first
                // IsSelected change shows the selected color, the second restores the original
                // background, and so on.
                _selected = !_selected;

                if (_selected)
                {
                    var cell = sender as ExtendedViewCell;

                    _cellCore.SetBackgroundColor(cell.SelectedBackgroundColor.ToAndroid());
                }
                else
                {
                    // Restores the drawable captured in GetCellCore.
                    _cellCore.SetBackground(_unselectedBackground);
                }
            }
        }
    }
}

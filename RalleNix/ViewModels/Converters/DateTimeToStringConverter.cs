using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;

namespace RalleNix.ViewModels.Converters
{
    class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return String.Empty;

            // Unboxes as DateTime, so any other bound type throws. A Utc Kind gets offset zero;
            // Local and Unspecified get the device's local offset.
            var date = (DateTimeOffset)((DateTime)value);

            // A future time gives a negative difference, which falls under one second and shows
            // "Just now".
            var difference = DateTimeOffset.Now - date;

            // less than 1 second
            if (difference.TotalSeconds < 1) return "Just now";

            // less than 1 minute
            if (difference.TotalSeconds < 60) return string.Format("{0:0} seconds ago", (int)difference.TotalSeconds);

            // Whole units, truncated, so 70 seconds and 119 seconds both show "1 minute ago".
            if (difference.TotalMinutes < 2) return string.Format("{0:0} minute ago", (int)difference.TotalMinutes);

            // less than 60 minutes
            if (difference.TotalMinutes < 60) return string.Format("{0:0} minutes ago", (int)difference.TotalMinutes);

            if (difference.TotalHours < 2) return string.Format("{0:0} hour ago", (int)difference.TotalHours);

            if (difference.TotalHours < 24) return string.Format("{0:0} hours ago", (int)difference.TotalHours);

            if (difference.TotalDays < 2) return string.Format("{0:0} day ago", (int)difference.TotalDays);

            // Uses whole Days, truncating: 2 days 20 hours shows "2 days ago".
            return string.Format("{0:0} days ago", difference.Days);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // There should not be 2 way communication to this
            return DateTimeOffset.Now;
        }
    }
}

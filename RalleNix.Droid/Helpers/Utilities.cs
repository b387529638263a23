/*
 * Detects whether text contains a matching opening and closing tag pair.
 */
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Android.Content;
using Android.Graphics;
using Android.Net;

namespace RalleNix.Droid.Helpers
{
    class Utilities
    {
        public static bool IsHtml(string text)
        {
            // \1 forces the closing tag to match the captured name, so "<b>x</b>" matches but a
            // lone "<br>" does not.
            Regex r = new Regex("<\\s*([^ >]+)[^>]*>.*?<\\s*/\\s*\\1\\s*>");
            return r.IsMatch(text);
        }
    }
}

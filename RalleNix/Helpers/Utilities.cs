/*
 * Small static helpers: a pattern test for whether text contains an HTML element, and a launcher
 * for the platform e-mail composer that logs its errors instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RalleNix.Helpers
{
    public class Utilities
    {
        public static bool IsHtml(string text)
        {
            // Needs an opening tag and a closing tag with the same name, so "<b>hi</b>" matches
            // and a lone "<br>" does not. The dot does not cross line breaks, and null text throws
            // ArgumentNullException.
            var regex = new Regex(@"<\s*([^ >]+)[^>]*>.*?<\s*/\s*\1\s*>");
            return regex.IsMatch(text);
        }

        public static async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
                Logging.Write(Constants.LogType.Error, $"SendEmail: {fbsEx.Message}");
            }
            catch (Exception ex)
            {
                // Some other exception occurred
                Logging.Write(Constants.LogType.Error, $"SendEmail: ex={ex.ToString()}");
            }

        }

    }
}

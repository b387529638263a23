/*
 * Turns saved subscription switches into tags. Only the first three entries of
 * Constants.SubscriptionTags are checked, each used as a preference key defaulting to false, and
 * the keys set to true are returned.
 */
using System.Collections.Generic;
using Xamarin.Essentials;

namespace RalleNix.Helpers
{
    public class NotificationPreferences
    {
        public static string[] NotificationPreferencesToTags()
        {
            List<string> subscriptions = new List<string>();

            for (int i = 0; i <= 2; i++)
            {
                if (Preferences.Get(Constants.SubscriptionTags[i], false))
                {
                    subscriptions.Add(Constants.SubscriptionTags[i]);
                }
            }

            return subscriptions.ToArray();
        }

    }
}

/*
 * Holds a fixed list of four emergency menu entries, each pairing an embedded image with a title,
 * a description and a web address. The static constructor fills the list once, the first time any
 * member of the class is used, and Items returns that same list on every read.
 */
using RalleNix.Models;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;

namespace RalleNix.Data
{
    public static class EmergencyItemData
    {
        static EmergencyItemData()
        {
            Items = new List<Item>();
            // Images are looked up in the assembly that defines EmbeddedImages, so each resource
            // name below must match a manifest resource name in that assembly exactly.
            Assembly assembly = typeof(EmbeddedImages).GetTypeInfo().Assembly;

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.virus.png", assembly),
                Text = "Coronavirus (COVID-19)",
                Description = "COVID-19 Information",
                Url= "https://www.portal.example/covid19/"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.ffxalerts.png", assembly),
                Text = "Belviren Alerts",
                Description = "Sign up for traffic, weather and news alerts by e-mail or text",
                Url= "https://www.portal.example/topics/alerts-and-emails"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.information.png", assembly),
                Text = "Response Guide",
                Description = "Community Emergency Response Guide",
                Url="https://www.portal.example/emergencymanagement/cerg"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.warning.png", assembly),
                Text = "Emergency Blog",
                Description = "Emergency Information Blog",
                Url="https://emergencyblog.example/"
            });

        }

        /// <summary>
        /// Assigned only by the static constructor, so all callers share one list instance.
        /// </summary>
        public static IList<Item> Items { get; private set; }

    }
}

/*
 * Builds the fixed list of seven entries for the top-level menu, each with an embedded image, a
 * title, a description and a target. The static constructor runs once, on first use of the class,
 * and fills Items in the order the entries appear below. Most targets are web addresses, but the
 * first two are route strings instead.
 */
using RalleNix.Models;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;

namespace RalleNix.Data
{
    public static class MainItemData
    {
        static MainItemData()
        {
            Items = new List<Item>();
            // Resource lookup uses the assembly that defines EmbeddedImages, and each name must
            // equal a manifest resource name there, folder path included.
            Assembly assembly = typeof(EmbeddedImages).GetTypeInfo().Assembly;


            // In Xamarin.Forms Shell route syntax, ///service names an absolute route and the next
            // entry's emergencypage names a relative one.
            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.eservice.png", assembly),
                Text = "Services",
                Description = "Pay taxes, apply for permits, schedule inspections, file complaints and more",
                Url = "///service"
            });
            
            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.emergency.png", assembly),
                Text = "Emergency Information",
                Description = "View emergency updates, COVID-19 news and preparedness plans",
                Url = "emergencypage"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.newscenter.png", assembly),
                Text = "News Center",
                Description = "Featuring Belviren County news, read the latest articles",
                Url="https://www.portal.example/news/"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.socialmedia.png", assembly),
                Text = "Social Hub",
                Description = "Official updates on Facebook, Twitter and more",
                Url="https://www.portal.example/news/social-hub/"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.calendars.png", assembly),
                Text = "Calendar",
                Description = "View upcoming events, including public meetings",
                Url="https://www.portal.example/topics/events-meetings"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.vote.png", assembly),
                Text = "Vote",
                Description = "Check your registration, polling location and more",
                Url="https://www.portal.example/voterinfo/"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.supervisors.png", assembly),
                Text = "Supervisors",
                Description = "Contact your district supervisor and chairman",
                Url="https://www.portal.example/apps/MobileContentServer/bos"
            });

        }

        /// <summary>
        /// Set only in the static constructor, so every caller reads the same list.
        /// </summary>
        public static IList<Item> Items { get; private set; }

    }
}

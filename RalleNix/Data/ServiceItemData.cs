/*
 * Supplies the twelve entries of the services menu, each an embedded image plus a title, a
 * one-line description and the web address it leads to. The static constructor runs once, on first
 * access to the class, and adds the entries in the order below, which is the order Items yields
 * them. Items then returns that same list to every caller.
 */
using RalleNix.Models;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;

namespace RalleNix.Data
{
    public static class ServiceItemData
    {
        static ServiceItemData()
        {
            Items = new List<Item>();
            // All images come from the assembly that defines EmbeddedImages, and each FromResource
            // name must equal a manifest resource name there, folder path included.
            Assembly assembly = typeof(EmbeddedImages).GetTypeInfo().Assembly;

            // Unlike the main menu, every Url in this list is a full https address, with no route
            // strings.
            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.askbelviren.png", assembly),
                Text = "Ask Belviren",
                Description = "Engage in on-line discussions about key topics in our community",
                Url="https://www.portal.example/askbelviren/"
            });
            
            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.cartax.png", assembly),
                Text = "Car Tax",
                Description = "Pay Your Car Tax",
                Url="https://www.portal.example/dta_mobileepay/"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.realestatetax.png", assembly),
                Text = "Real Estate Tax",
                Description = "Pay Your Real Estate Tax",
                Url="https://www.portal.example/dta_mobileepayre/"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.fidoinspections.png", assembly),
                Text = "Inspections",
                Description = "Schedule, Change or Cancel an Inspection",
                Url="https://www.portal.example/fido/permits/insp_schedule_m.aspx"
            });
            
            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.taxevader.png", assembly),
                Text = "Tax Evaders",
                Description = "Report Possible Tax Evader tips or Check Case Status",
                Url="https://www.portal.example/dta_taxevaders/"
            });
            
            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.fidopermits.png", assembly),
                Text = "Permits",
                Description = "Apply for a Permit",
                Url="https://www.portal.example/bldgpermits/login.aspx"
            });
            
            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.fidocomplaints.png", assembly),
                Text = "Complaints",
                Description = "Fire, health, zoning, property maintenance, land use/construction code violations",
                Url="https://www.portal.example/fido/complaints/comp_menu_m.aspx"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.hsrg.png", assembly),
                Text = "Human Services Resources Guide",
                Description = "Information on thousands of nonprofit and governmernt services",
                Url="https://www.portal.example/hsrg/"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.childcaresearch.png", assembly),
                Text = "Child Care Search",
                Description = "Search for Child Care Providers",
                Url="https://www.portal.example/ofcsearch/"
            });
            
            // This entry and the next use hosts other than the one most entries share, though they
            // stay under the same domain.
            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.ldip.png", assembly),
                Text = "Land Development",
                Description = "Land Development Information and History",
                Url="https://ldip.portal.example/mobile/"
            });

            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.searchbuildpermits.png", assembly),
                Text = "Land Use Search",
                Description = "Search Land Use Records",
                Url="https://ldsnet.portal.example/ldsmaps/locservice_m.aspx"
            });

            // The final entry points outside that domain altogether.
            Items.Add(new Item()
            {
                Image = ImageSource.FromResource("RalleNix.Assets.Images.transportation.png", assembly),
                Text = "VDOT",
                Description = "Contact VDOT for most road issues such as potholes, tall grass and snow removal",
                Url="https://my.vdot.virginia.gov/"
            });

        }

        /// <summary>
        /// Assigned only in the static constructor.
        /// </summary>
        public static IList<Item> Items { get; private set; }

    }
}

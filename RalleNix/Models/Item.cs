/*
 * Plain item model holding an id, text, description, web address and image for the data stores.
 */
using Xamarin.Forms;

namespace RalleNix.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public ImageSource Image { get; set; }
    }
}

/*
 * Stored record of a received notification. SQLite assigns ID on insert, and Image gives an icon
 * based on IsRead.
 */
using SQLite;
using System;
using System.Reflection;
using Xamarin.Forms;

namespace RalleNix.Models
{
    /// <summary>
    /// Model used for receiving and storing notifications.
    /// </summary>
    public class NotificationReceived
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string RequestId { get; set; }

        public int ChannelId { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public bool IsHtml { get; set; }
        
        public string HtmlUrl { get; set; }

        public bool IsRead { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Unread notifications get the embedded unread image, looked up in the assembly that
        /// contains EmbeddedImages. Read notifications pass null as the resource name instead.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                var assembly = typeof(EmbeddedImages).GetTypeInfo().Assembly;
                var img = "RalleNix.Assets.Images.unread.png";
                if (IsRead)
                {
                    img = null;
                }

                return ImageSource.FromResource(img, assembly);
            }
        }

        public DateTime? Sent { get; set; }
        public DateTime? Received { get; set; }
    }
}

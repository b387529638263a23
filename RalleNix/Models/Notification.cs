using System;

namespace RalleNix.Models
{
    /// <summary>
    /// Notification model.
    /// </summary>
    public class Notification
    {
        /// <summary>
        /// Title of notification
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Content of notification
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// RequestId used for tracking the notification request
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Created date and time
        /// </summary>
        public DateTime? Created { get; set; }

        /// <summary>
        /// Last update date and time
        /// </summary>
        public DateTime? Updated { get; set; }

        /// <summary>
        /// User who created notification in the system.
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// Last user who updated notification in the system.
        /// </summary>
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Id of the channel this notification should be sent on
        /// </summary>
        public int ChannelID { get; set; }
    }
}

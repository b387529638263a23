// Stand-in for the county's Mobile Content Server (and the item backend), used only on this machine.
// The shapes the app sends and receives, with the app's field names.
namespace MobileContentServer
{
    public class Notification
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string RequestId { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? Updated { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public int ChannelID { get; set; }
    }

    // One row of the app's log upload (RalleNix.Models.LogItemUpload).
    public class LogUploadRow
    {
        public string InstallID { get; set; }
        public string PID { get; set; }
        public string Timestamp { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
        public string Uploaded { get; set; }
    }

    // The item backend's item; the app's Image field is ignored.
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
    }
}

/*
 * Log entry shaped for upload, adding install ID, PID and an upload time to the stored fields.
 */
using System;

namespace RalleNix.Models
{
    class LogItemUpload
    {
        public string InstallID { get; set; }
        public string PID { get; set; }
        public string Timestamp { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
        public string Uploaded { get; set; }
    }
}

/*
 * SQLite log row; ID is assigned on insert, and Timestamp and Type are stored as text.
 */
using SQLite;
using System;

namespace RalleNix.Models
{
    public class LogItem
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Timestamp { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }
}

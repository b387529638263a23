/*
 * Stores received notifications and local log entries in one SQLite database through a single
 * shared async connection that opens on first use. Construction starts table creation in the
 * background without waiting for it. Notifications are soft-deleted and matched by their server
 * request id, so one id is never stored twice. Log rows can be counted and purged once they are
 * older than a retention period.
 */
using RalleNix.Helpers;
using RalleNix.Models;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RalleNix.Data
{
    public class NotificationDatabase
    {
        public NotificationDatabase()
        {
            // Not awaited: the constructor returns before the tables exist, and because
            // SafeFireAndForget gets no handler, any exception from creation is dropped.
            InitializeAsync().SafeFireAndForget(false);
        }

        private static readonly Lazy<SQLiteAsyncConnection> lazyInitializer = new Lazy<SQLiteAsyncConnection>(() =>
        {
            return new SQLiteAsyncConnection(Constants.DatabasePath, Constants.Flags);
        });

        /// <summary>
        /// Static, so all instances share it; SaveLogItemAsync writes nothing until it turns true.
        /// </summary>
        static bool initialized = false;

        private static SQLiteAsyncConnection Database => lazyInitializer.Value;

        private async Task InitializeAsync()
        {
            if (!initialized)
            {
                //See if any of the tables exist
                //The AnyAsync extension won't work here
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(NotificationReceived).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, typeof(NotificationReceived)).ConfigureAwait(false);
                }

                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(LogItem).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, typeof(LogItem)).ConfigureAwait(false);
                }

                initialized = true;
            }
            
        }

        public Task<List<NotificationReceived>> GetItemsAsync()
        {
            return Database.Table<NotificationReceived>().Where(i => i.IsDeleted == false).OrderByDescending(n => n.Sent).ToListAsync();
        }

        public async Task<bool> NotificationExistsAsync(string notificationId)
        {
            List<int> result = await Database.QueryScalarsAsync<int>($"SELECT Count(*) FROM [NotificationReceived] WHERE [RequestId] = ?", notificationId);
            // Convert.ToBoolean maps any nonzero count to true. Soft-deleted rows still count, so
            // a deleted notification is never inserted again.
            return Convert.ToBoolean(result[0]);
              
        }

        public async Task<string> UnreadCountAsync()
        {
            List<int> results = await Database.QueryScalarsAsync<int>("SELECT Count(*) FROM [NotificationReceived] WHERE [IsRead] = 0 AND [IsDeleted] = 0");
            // Caps the badge text: a count of 150 gives "99+", and 99 gives "99".
            return results[0] > 99 ? "99+" : results[0].ToString();
        }

        public async Task<NotificationReceived> GetItemAsync(int id)
        {
            return await Database.Table<NotificationReceived>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }

        public async Task<int> SaveItemAsync(NotificationReceived notification)
        {
            // A nonzero ID means the row is already stored, so it is updated. A new row is
            // inserted only if its RequestId is unseen; otherwise 0 rows are reported.
            if (notification.ID!= 0)
            {
                return await Database.UpdateAsync(notification);
            }
            else
            {
                bool exists = await NotificationExistsAsync(notification.RequestId);

                if (!exists)
                {
                    return await Database.InsertAsync(notification);
                }
                else
                {
                    return 0;
                }
            }
        }

        public async Task<int> DeleteItemAsync(NotificationReceived notification)
        {
            // Soft delete: the row stays in the table, but GetItemsAsync filters it out.
            notification.IsDeleted = true;
            return await Database.UpdateAsync(notification);
        }

        public async Task<int> MarkItemUnreadAsync(NotificationReceived notification)
        {
            notification.IsRead = false;
            return await Database.UpdateAsync(notification);
        }

        public async Task<List<LogItem>> GetLogItemsAsync()
        {
            return await Database.Table<LogItem>().ToListAsync();
        }

        public async Task<int> SaveLogItemAsync(LogItem log)
        {
            try
            {
                // Before initialization finishes, or on any database error, the log item is
                // dropped and 0 is returned.
                if (initialized)
                {
                    return await Database.InsertAsync(log);
                }
            }
            catch {}

            return 0;
        }

        public async Task<int> ItemsToClean()
        {
            // The cutoff is the current UTC time minus the retention days, written as a round-trip
            // "o" string. With 7 days retained, rows stamped more than a week ago are counted. The
            // match is a text comparison, so it orders by time only when Timestamp holds the same
            // format.
            return await Database.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM [LogItem] WHERE [Timestamp] < ?", DateTime.Now.ToUniversalTime().AddDays(Constants.DatabaseCleaningDaysRetained * -1).ToString("o"));
        }

        public async Task CleanLog()
        {
            // Deletes the rows ItemsToClean counts, using the same cutoff computed afresh.
            await Database.ExecuteAsync("DELETE FROM [LogItem] WHERE [Timestamp] < ?", DateTime.Now.ToUniversalTime().AddDays(Constants.DatabaseCleaningDaysRetained * -1).ToString("o"));
        }


    }
}

/*
 * Holds the app's fixed settings and a small logging helper built on the app database. Image names
 * and web addresses are compile-time constants, while the notification and database settings are
 * static properties with defaults that other code can reassign at run time. Logging.Write and
 * Logging.WriteAsync turn a LogType and message into a LogItem stamped with UTC time and save it
 * through App.Database, so App.Database must be ready before anything logs. CleanLogFile starts a
 * background task that waits DatabaseCleaningDelay seconds, asks the database how many entries to
 * clean, runs CleanLog only when that count is nonzero, and logs each step as it goes.
 */
using SQLite;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace RalleNix.Helpers
{
    /// <summary>
    /// Store server configuration settings and constants here. 
    /// </summary>
    public class Constants
    {
        // These settings can't change without pushing a new app update. 
        #region IMAGES
        public const string IMG_PATH = "RalleNix.Assets.Images.";
        /// <summary>
        /// Each image constant is an embedded-resource name: IMG_PATH followed by the file name, so
        /// IMG_VOTE becomes "RalleNix.Assets.Images.vote.png". Because the pieces are const, the
        /// joined string is fixed at compile time. Renaming an image file or moving its folder
        /// means changing the matching name here.
        /// </summary>
        public const string IMG_SERVICES = IMG_PATH + "eservice.png";
        public const string IMG_EMERGENCY_INFO = IMG_PATH + "emergency.png";
        public const string IMG_NEWS_CENTER = IMG_PATH + "newscenter.png";
        public const string IMG_SOCIAL_HUB = IMG_PATH + "socialmedia.png";
        public const string IMG_CALENDAR = IMG_PATH + "calendars.png";
        public const string IMG_VOTE = IMG_PATH + "vote.png";
        public const string IMG_SUPERVISORS = IMG_PATH + "supervisors.png";
        public const string IMG_CORONAVIRUS = IMG_PATH + "virus.png";
        public const string IMG_BELVIREN_ALERTS = IMG_PATH + "ffxalerts.png";
        public const string IMG_RESPONSE_GUIDE = IMG_PATH + "information.png";
        public const string IMG_EMERGENCY_BLOG = IMG_PATH + "warning.png";
        public const string IMG_ASK_BELVIREN = IMG_PATH + "askbelviren.png";
        public const string IMG_CAR_TAX = IMG_PATH + "cartax.png";
        public const string IMG_REAL_ESTATE_TAX = IMG_PATH + "realestatetax.png";
        public const string IMG_INSPECTIONS = IMG_PATH + "fidoinspections.png";
        public const string IMG_TAX_EVADERS = IMG_PATH + "taxevader.png";
        public const string IMG_PERMITS = IMG_PATH + "fidopermits.png";
        public const string IMG_COMPLAINTS = IMG_PATH + "fidocomplaints.png";
        public const string IMG_HSRG = IMG_PATH + "hsrg.png";
        public const string IMG_CHILD_CARE_SEARCH = IMG_PATH + "childcaresearch.png";
        public const string IMG_LAND_DEVELOPMENT = IMG_PATH + "ldip.png";
        public const string IMG_URL_LAND_USE_SEARCH = IMG_PATH + "searchbuildpermits.png";
        public const string IMG_VDOT = IMG_PATH + "transportation.png";
        /// <summary>
        /// NotificationReceived.Image writes out the same unread resource name literally rather
        /// than using IMG_UNREAD, so renaming that file means changing both places.
        /// </summary>
        public const string IMG_READ = IMG_PATH + "read.png";
        public const string IMG_UNREAD = IMG_PATH + "unread.png";
        #endregion
        #region URLS

        /// <summary>
        /// These are absolute addresses opened as they stand. They are not built from a base
        /// address, unlike the relative item paths in AzureDataStore, so each one must be changed
        /// on its own.
        /// </summary>
        public const string URL_ASK_BELVIREN = "https://www.localgov.example/askbelviren/";
        public const string URL_CALENDAR = "https://www.localgov.example/topics/events-meetings";
        public const string URL_CAR_TAX = "https://www.localgov.example/dta_mobileepay/";
        public const string URL_CHILD_CARE_SEARCH = "https://www.localgov.example/ofcsearch/";
        public const string URL_COMPLAINTS = "https://www.localgov.example/fido/complaints/comp_menu_m.aspx";
        public const string URL_CONTACT = "https://www.localgov.example/topics/contact-us";
        public const string URL_CORONAVIRUS = "https://www.localgov.example/covid19/";
        public const string URL_EMERGENCY_BLOG = "https://emergency.localgov.example/";
        public const string URL_BELVIREN_ALERTS = "https://www.localgov.example/topics/alerts-and-emails";
        public const string URL_HSRG = "https://www.localgov.example/hsrg/";
        public const string URL_INSPECTIONS = "https://www.localgov.example/fido/permits/insp_schedule_m.aspx";
        public const string URL_LAND_DEVELOPMENT = "https://ldip.localgov.example/mobile/";
        public const string URL_LOCATIONS = "https://www.localgov.example/myneighborhood/";
        public const string URL_NEWS_CENTER = "https://www.localgov.example/news/";
        public const string URL_PERMITS = "https://www.localgov.example/bldgpermits/login.aspx";
        public const string URL_REAL_ESTATE_TAX = "https://www.localgov.example/dta_mobileepayre/";
        public const string URL_RESPONSE_GUIDE = "https://www.localgov.example/emergencymanagement/cerg";
        public const string URL_SEARCH = "https://www.localgov.example/search";
        public const string URL_SOCIAL_HUB = "https://www.localgov.example/news/social-hub/";
        public const string URL_STREAMING = "https://www.localgov.example/cableconsumer/channel-16/government-television";
        public const string URL_SUPERVISORS = "https://www.localgov.example/apps/MobileContentServer/bos";
        public const string URL_SUPERVISORS_FAILOVER = "https://www.localgov.example/boardofsupervisors/";
        public const string URL_TAX_EVADERS = "https://www.localgov.example/dta_taxevaders/";
        public const string URL_LAND_USE_SEARCH = "https://ldsnet.localgov.example/ldsmaps/locservice_m.aspx";
        public const string URL_VDOT = "https://my.vdot.virginia.gov/";
        public const string URL_VOTE = "https://www.localgov.example/voterinfo/";

        //BOS Supervisor Sites
        public const string URL_BOS_MOUNT_VERNON = "https://www.localgov.example/mountvernon/";
        public const string URL_BOS_BRADDOCK = "https://www.localgov.example/braddock/";
        public const string URL_BOS_HUNTER_MILL = "https://www.localgov.example/huntermill/";
        public const string URL_BOS_LEE = "https://www.localgov.example/lee/";
        public const string URL_BOS_CHAIRMAN = "https://www.localgov.example/chairman/";
        public const string URL_BOS_MASON = "https://www.localgov.example/mason/";
        public const string URL_BOS_DRANESVILLE = "https://www.localgov.example/dranesville/";
        public const string URL_BOS_SULLY = "https://www.localgov.example/sully/";
        public const string URL_BOS_PROVIDENCE = "https://www.localgov.example/providence/";
        public const string URL_BOS_SPRINGFIELD = "https://www.localgov.example/springfield/";

        //BOS Misc
        public const string URL_BOS_FIND_YOUR_SUPERVISOR = "https://www.localgov.example/myneighborhood/";
        public const string URL_BOS_MEETING = "https://www.localgov.example/boardofsupervisors/about-board-meetings";
        public const string URL_BOS_SPEAKER = "https://www.localgov.example/bosclerk/speakers-form";
        #endregion

        #region SETTINGS
        
        //Notifications
        public static string URL_MOBILE_CONTENT_SERVER { get; set; } = "https://www.localgov.example/apps/MobileContentServer/Notifications/";
        /// <summary>
        /// Name of notification channel
        /// </summary>
        public static string NotificationChannelName { get; set; } = "BelvirenCountyGovernment";
        /// <summary>
        /// Unlike the consts above, these are settable static properties. The string here is only
        /// the starting value, and any code can replace it at run time.
        /// </summary>
        public static string NotificationHubName { get; set; } = "<notification-hub-name>";
        public static string ListenConnectionString { get; set; } = "<listen-connection-string>";
        public static string DebugTag { get; set; } = "RalleNix-DBG";
        /// <summary>
        /// SetingsEmailInfoCommand sends its device-info email to this address and to no other.
        /// </summary>
        public static string PIDEmailAddress { get; set; } = "webadmin@localgov.example";
        ///<summary>
        ///Time to wait in seconds before cleaning the database in the background.
        ///This helps to initialize the app so the database is not holding up
        ///UI functions.
        ///</summary>
        public static int DatabaseCleaningDelay { get; set; } = 30;
        public static int DatabaseCleaningDaysRetained { get; set; } = 30;

        public static int SyncDelay { get; set; } = 5;
        /// <summary>
        /// These lowercase tags follow the Channel members Alerts, News and Test, so adding or
        /// renaming a channel means changing both lists together.
        /// </summary>
        public static string[] SubscriptionTags { get; set; } = new string[] { "alert", "news", "test" };
        /// <summary>
        /// To avoid double encoding the template body, we are storing a pre-encoded JSON structure that represents the TemplateBody.
        /// </summary>
        public static string FCMTemplateBody { get; set; } = "{\"data\":{\"notificationid\":\"$(notificationIdParam)\",\"title\":\"$(titleParam)\",\"message\":\"$(messageParam)\",\"ishtml\":\"$(isHtmlParam)\",\"sent\":\"$(sentParam)\",\"channel\":\"$(channelParam)\"}}";
        /// <summary>
        /// Both templates carry the same six fields, which are filled in from the $(...)
        /// parameters. The FCM template puts them under "data", while the APN template puts them
        /// under aps.alert (with the message as "body") and adds "sound":"default" and
        /// "content-available":1. Because the strings are already JSON-escaped, they are passed on
        /// as written and not encoded a second time.
        /// </summary>
        public static string APNTemplateBody { get; set; } = "{\"aps\":{\"alert\":{\"notificationid\":\"$(notificationIdParam)\",\"title\":\"$(titleParam)\",\"body\":\"$(messageParam)\",\"ishtml\":\"$(isHtmlParam)\",\"sent\":\"$(sentParam)\",\"channel\":\"$(channelParam)\"},\"sound\":\"default\",\"content-available\":1}}";
        #endregion

        // Enums can be changed, but this will require an app update.
        #region ENUMS
        /// <summary>
        /// Notification Channels available in Notification Hub
        /// </summary>
        public enum Channel
        {
            /// <summary>
            /// The values are set by hand and have gaps between them. Casting a stored int
            /// ChannelId of 6 gives News, while a value such as 3 still casts without error but
            /// matches no member name.
            /// </summary>
            Alerts = 2,
            News = 6,
            Test = 7
        }

        /// <summary>
        /// Logging stores type.ToString(), so LogItem.Type holds the member name ("Info",
        /// "Warning", "Error") and not the number. Renaming a member therefore changes the text
        /// that is stored.
        /// </summary>
        public enum LogType
        {
            Info = 0,
            Warning = 1,
            Error = 2
        }
        #endregion

        #region DATABASE SETTINGS
        public const string DatabaseFilename = "RalleNix.db3";

        /// <summary>
        /// The flags are combined bitwise: read/write access, create the file if it is missing, and
        /// shared cache. Because SQLiteOpenFlags is an enum, the whole combination can be a const.
        /// </summary>
        public const SQLiteOpenFlags Flags =
                // open the database in read/write mode
                SQLiteOpenFlags.ReadWrite |
                    // create the database if it doesn't exist
                    SQLiteOpenFlags.Create |
                        // enable multi-threaded database access
                        SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// The path is worked out again on each get: the platform's LocalApplicationData folder
        /// joined with DatabaseFilename, giving that folder plus "RalleNix.db3".
        /// </summary>
        public static string DatabasePath
        {
            get
            {
                var basePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(basePath, DatabaseFilename);
            }
        }
        #endregion
    }

    /// <summary>
    /// Both write methods build the same LogItem; they differ only in whether the caller can await
    /// the save.
    /// </summary>
    public class Logging
    {
        /// <summary>
        /// Write returns void, so the caller carries on without waiting for the save and cannot
        /// catch its exceptions. Use WriteAsync where the entry must be stored before continuing,
        /// as CleanLogFile does.
        /// </summary>
        public static async void Write(Constants.LogType type, string message)
        {
            // The "o" format of the UTC time gives a round-trip ISO 8601 string ending in Z. Such
            // strings sort in time order as plain text.
            var logItem = new Models.LogItem()
            {
                Timestamp = DateTime.Now.ToUniversalTime().ToString("o"),
                Type = type.ToString(),
                Message = message
            };
            await App.Database.SaveLogItemAsync(logItem);
        }

        public static async Task WriteAsync(Constants.LogType type, string message)
        {
            var logItem = new Models.LogItem()
            {
                Timestamp = DateTime.Now.ToUniversalTime().ToString("o"),
                Type = type.ToString(),
                Message = message
            };
            await App.Database.SaveLogItemAsync(logItem);
        }

        /// <summary>
        /// Doesn't throw
        /// Clean the log file by invoking Database.CleanLog in the background.
        /// Doing this in the background protects the app from halting because
        /// of database operations. This could be done whenever, but wait a few
        /// seconds to let the initialize occur before making actionable DB calls.
        /// The Constants.DatabaseCleaningDelay setting controls how long it waits.
        /// </summary>
        public static void CleanLogFile()
        {
            // The outer try covers only the scheduling of the task. Failures inside the task are
            // handled by the inner catch, because the task is never awaited here.
            try
            {
                // CleanLogFile returns as soon as the task is queued, so callers such as app
                // startup are not held up by the delay or by the database work.
                var task = Task.Run(async () =>
                {
                    try
                    {
                        // A delay of zero or less skips the wait. The default of 30 blocks a
                        // thread-pool thread for 30 × 1000 = 30000 ms before any database call.
                        if (Constants.DatabaseCleaningDelay > 0)
                        {
                            System.Threading.Thread.Sleep(Constants.DatabaseCleaningDelay * 1000);
                        }
                        await WriteAsync(Constants.LogType.Info, "Starting CleanLogFile task");
                        // The count is read before cleaning so the log message can report it. If
                        // 12 entries qualify, CleanLog runs and "Cleaned 12 items from the log" is
                        // written; if 0 qualify, CleanLog is not called at all.
                        var itemsToClean = await App.Database.ItemsToClean();
                        if (itemsToClean == 0)
                        {
                            await WriteAsync(Constants.LogType.Info, "No items to clean from the log");
                        }
                        else
                        {
                            await App.Database.CleanLog();
                            await WriteAsync(Constants.LogType.Info, $"Cleaned {itemsToClean} items from the log");
                        }
                        // The completion entry is written on both branches, after either the
                        // "nothing to clean" path or the clean itself.
                        await WriteAsync(Constants.LogType.Info, "CleanLogFile task complete");
                    }
                    catch (Exception ex)
                    {
                        // The error is logged with the awaited WriteAsync. An exception thrown by
                        // this logging call stays inside the task that nobody awaits.
                        await WriteAsync(Constants.LogType.Error, "Error from task launched by CleanLogFile: " + ex.ToString());
                    }
                });
            }
            catch (Exception ex)
            {
                // Write is used here because this catch is in a synchronous method and cannot
                // await.
                Write(Constants.LogType.Error, "CleanLogFile Error: " + ex.ToString());
            }

        }
    }
}

/*
 * Talks to the mobile content server over HTTP. It fetches the ids of notifications posted since a
 * given time, fetches one notification by id, and posts batches of local log entries. Each call
 * builds its address from Constants.URL_MOBILE_CONTENT_SERVER and uses the one HttpClient held by
 * the instance. Failures are logged through Logging rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using RalleNix.Models;
using Newtonsoft.Json;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using RalleNix.Interfaces;

namespace RalleNix.Helpers
{
    public class MobileContentClient
    {
        /// <summary>
        /// Overwritten by every GetRequestIdsAsync call with its latest result, which is null after
        /// a failure.
        /// </summary>
        public List<string> RequestIds { get; private set; }
        public NotificationReceived Notification { get; private set; }

        /// <summary>
        /// One client per instance, reused for every request made through it.
        /// </summary>
        readonly HttpClient _client;

        public MobileContentClient()
        {
            _client = new HttpClient();
        }

        /// <summary>
        /// Never throws; on a non-success status or any exception it logs and returns null, so a
        /// failed request is not taken for an empty list.
        /// </summary>
        public async Task<List<string>> GetRequestIdsAsync(DateTime lastUpdated, bool updateAlerts, bool updateNews, bool updateTest)
        {
            RequestIds = new List<string>();
            
            try
            {
                // bool.ToString() yields True or False, so the three flags go out capitalized; the
                // date is rendered with the custom pattern shown.
                var uri = new Uri($"{Constants.URL_MOBILE_CONTENT_SERVER}NotificationsSinceLastSync?lastUpdateDate={lastUpdated.ToString("yyyyMMddhhmmt")}&updateAlerts={updateAlerts.ToString()}&updateNews={updateNews.ToString()}&updateTest={updateTest.ToString()}");
                var response = await _client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // A body of "null" deserializes to null, which callers take as a failure.
                    RequestIds = JsonConvert.DeserializeObject<List<string>>(content);
                }
                else
                {
                    Logging.Write(Constants.LogType.Error, $"GetRequestIdsAsync: response={response.StatusCode.ToString()}");
                    RequestIds = null;
                }
                    
            }
            catch(Exception ex)
            {
                Logging.Write(Constants.LogType.Error, $"GetRequestIdsAsync: ex={ex.ToString()}");
                RequestIds = null;
            }

            return RequestIds;
        }

        public async Task<Notification> GetNotification(string requestId)
        {
            // Starts as an empty Notification. That is what the caller gets back when the status
            // is not a success or an exception is thrown; only a successful body replaces it.
            Notification notification = new Notification();
            
            try
            {
                var uri = new Uri($"{Constants.URL_MOBILE_CONTENT_SERVER}Get/{requestId}");
                var response = await _client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // A body of "null" deserializes to null, which is then returned in place of
                    // the empty default.
                    notification = JsonConvert.DeserializeObject<Notification>(content);
                }
                else
                {
                    Logging.Write(Constants.LogType.Error, $"GetNotification: response={response.StatusCode.ToString()}");
                }

            }
            catch (Exception ex)
            {
                Logging.Write(Constants.LogType.Error, $"GetNotification: ex={ex.ToString()}");
            }

            return notification;
        }

        /// <summary>
        /// async void, so callers can neither await completion nor see errors; every exception is
        /// caught and logged inside.
        /// </summary>
        public async void UploadLogItemsAsync(List<LogItem> logItems)
        {
            try
            {
                Logging.Write(Constants.LogType.Info, $"Starting UploadLogItemsAsync");

                var uri = new Uri($"{Constants.URL_MOBILE_CONTENT_SERVER}UploadLog/");

                List<LogItemUpload> logUploadItems = new List<LogItemUpload>();
                LogItemUpload logUploadItem;
                // The install ID and PID are read once, before the loop, and stamped onto every
                // uploaded entry.
                string installID = DependencyService.Get<ISettingsInfo>().GetInstallID();
                string pid = DependencyService.Get<ISettingsInfo>().GetPID();

                foreach (LogItem logItem in logItems)
                {
                    // The upload time is taken separately for each entry, in UTC round-trip
                    // format, so entries in one batch may differ slightly.
                    logUploadItem = new LogItemUpload
                    {
                        InstallID = installID,
                        PID = pid,
                        Timestamp = logItem.Timestamp,
                        Type = logItem.Type,
                        Message = logItem.Message,
                        Uploaded = DateTime.Now.ToUniversalTime().ToString("o")
                    };

                    logUploadItems.Add(logUploadItem);
                }

                // The whole batch goes out as one JSON array in a single POST; an empty input list
                // still posts an empty array.
                var content = new StringContent(JsonConvert.SerializeObject(logUploadItems), Encoding.UTF8, "application/json");

                HttpResponseMessage response = await _client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    Logging.Write(Constants.LogType.Info, $"{logItems.Count.ToString()} log items uploaded.");
                    Logging.Write(Constants.LogType.Info, $"UploadLogItemsAsync completed successfully.");
                }
                else
                {
                    Logging.Write(Constants.LogType.Error, $"UploadLogItemsAsync: response={response.StatusCode.ToString()}");
                }

            }
            catch (Exception ex)
            {
                Logging.Write(Constants.LogType.Error, $"UploadLogItemsAsync: ex={ex.ToString()}");
            }
        }
    }
}

// Stand-in for the county's Mobile Content Server (and the item backend), used only on this machine.
// Serves the notification routes the app calls, takes its log uploads, and keeps the items in memory.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace MobileContentServer
{
    public static class ContentServer
    {
        // The sample notifications copied beside the assembly.
        public static string SampleFile => Path.Combine(AppContext.BaseDirectory, "notifications.json");

        // Starts the server on 127.0.0.1 on a free port (port 0) or the given loopback URL.
        // The notifications file is read again on every request; null means the sample.
        public static Server Start(string notificationsFile = null, string url = "http://127.0.0.1:0")
        {
            var server = new Server(notificationsFile ?? SampleFile, url);
            server.StartAsync().GetAwaiter().GetResult();
            return server;
        }
    }

    public sealed class Server : IAsyncDisposable, IDisposable
    {
        const string Prefix = "apps/MobileContentServer/Notifications";
        static readonly JsonSerializerOptions Json = new()
            { PropertyNameCaseInsensitive = true, PropertyNamingPolicy = null, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly WebApplication _app;

        // Base address with a trailing slash, e.g. http://127.0.0.1:40123/
        public string Url { get; private set; }

        // The notifications JSON file; may be changed while the server runs.
        public string NotificationsFile { get; set; }

        // Every uploaded log row, in arrival order; lock on the list while reading it.
        public List<LogUploadRow> UploadedLog { get; } = new();

        // The item backend's items by Id.
        public ConcurrentDictionary<string, Item> Items { get; } = new();

        internal Server(string notificationsFile, string url)
        {
            if (!new Uri(url).IsLoopback)
                throw new ArgumentException($"Only loopback addresses are allowed: {url}", nameof(url));
            NotificationsFile = notificationsFile;

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Logging.AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton<IHostLifetime, QuietLifetime>();
            _app = builder.Build();
            _app.Urls.Add(url);
            MapRoutes();
        }

        internal async Task StartAsync()
        {
            await _app.StartAsync();
            var addresses = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
            Url = addresses.First().TrimEnd('/') + "/";
        }

        List<Notification> ReadNotifications() =>
            JsonSerializer.Deserialize<List<Notification>>(File.ReadAllText(NotificationsFile), Json) ?? new();

        Notification Find(string requestId) =>
            ReadNotifications().FirstOrDefault(n => string.Equals(n.RequestId, requestId, StringComparison.OrdinalIgnoreCase));

        static async Task<T> ReadJson<T>(HttpRequest request)
        {
            // As a JSON-binding server does, a body without a JSON content type is refused.
            if (!request.HasJsonContentType())
                return default;
            try { return await JsonSerializer.DeserializeAsync<T>(request.Body, Json); }
            catch (JsonException) { return default; }
        }

        void MapRoutes()
        {
            var notifications = _app.MapGroup(Prefix);

            notifications.MapGet("NotificationsSinceLastSync", (string lastUpdateDate, string updateAlerts, string updateNews, string updateTest) =>
            {
                // The app sends its local time as e.g. "202103070305P" (12-hour clock, A/P marker).
                if (!DateTime.TryParseExact(lastUpdateDate, "yyyyMMddhhmmt", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime since))
                    return Results.BadRequest($"Bad lastUpdateDate: {lastUpdateDate}");
                // Channel IDs: Alerts = 2, News = 6, Test = 7; the flags arrive as "True"/"False".
                var channels = new[] { (updateAlerts, 2), (updateNews, 6), (updateTest, 7) }
                    .Where(c => bool.TryParse(c.Item1, out bool on) && on).Select(c => c.Item2).ToList();
                var ids = ReadNotifications()
                    .Where(x => x.Created.HasValue && channels.Contains(x.ChannelID))
                    .Where(x => (x.Created.Value.Kind == DateTimeKind.Utc ? x.Created.Value.ToLocalTime() : x.Created.Value) > since)
                    .Select(x => x.RequestId).ToList();
                return Results.Json(ids, Json);
            });

            notifications.MapGet("Get/{requestId}", (string requestId) =>
                Find(requestId) is Notification n ? Results.Json(n, Json) : Results.NotFound());

            notifications.MapGet("Details/{requestId}", (string requestId) =>
            {
                if (Find(requestId) is not Notification n)
                    return Results.NotFound();
                // HTML content is shown as it is; plain text is encoded.
                string content = n.Content != null && n.Content.Contains('<') ? n.Content : $"<p>{WebUtility.HtmlEncode(n.Content)}</p>";
                string title = WebUtility.HtmlEncode(n.Title);
                string html = $"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>{title}</title></head>\n<body><h1>{title}</h1>\n{content}\n</body></html>\n";
                return Results.Content(html, "text/html; charset=utf-8");
            });

            // Routing treats the trailing slash of the app's "UploadLog/" as optional.
            notifications.MapPost("UploadLog", async (HttpRequest request) =>
            {
                if (await ReadJson<List<LogUploadRow>>(request) is not List<LogUploadRow> rows)
                    return Results.BadRequest();
                lock (UploadedLog)
                    UploadedLog.AddRange(rows);
                foreach (var g in rows.GroupBy(r => (r.InstallID, r.PID)))
                    Console.WriteLine($"UploadLog: {g.Count()} rows from install {g.Key.InstallID} (PID {g.Key.PID})");
                return Results.Ok();
            });

            _app.MapGet("api/item", () => Results.Json(Items.Values.ToList(), Json));

            _app.MapGet("api/item/{id}", (string id) =>
                Items.TryGetValue(id, out Item item) ? Results.Json(item, Json) : Results.NotFound());

            _app.MapPost("api/item", async (HttpRequest request) =>
            {
                if (await ReadJson<Item>(request) is not Item item)
                    return Results.BadRequest();
                if (string.IsNullOrEmpty(item.Id))
                    item.Id = Guid.NewGuid().ToString();
                Items[item.Id] = item;
                return Results.Json(item, Json, statusCode: 201);
            });

            _app.MapPut("api/item/{id}", async (string id, HttpRequest request) =>
            {
                if (await ReadJson<Item>(request) is not Item item)
                    return Results.BadRequest();
                item.Id = id;
                Items[id] = item;
                return Results.Json(item, Json);
            });

            _app.MapDelete("api/item/{id}", (string id) =>
                Items.TryRemove(id, out _) ? Results.NoContent() : Results.NotFound());
        }

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();

        // Leaves Ctrl+C and process signals to the host program (the launcher or Program.Main).
        sealed class QuietLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }
    }
}

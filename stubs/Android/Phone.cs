// Stand-in for the Android device itself: it installs nothing and has no screen of its own, so it
// runs the app headless on this machine: one main thread with a message loop, the app's resources
// and manifest from the folder of the app's build output, the notification tray, Firebase's token
// and push delivery, and the screen (Screen.cs) that shows the app as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Activity = Android.App.Activity;
using Android.Content;
using Firebase.Messaging;

namespace Android.StandIn
{
    public static class Phone
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread mainThread;
        static int running;
        static long lastActivity;
        static XDocument manifest;

        /// <summary>
        /// Where the device writes what it shows; the screen, sounds, alerts and the tray.
        /// </summary>
        public static TextWriter Out { get; set; } = Console.Out;

        /// <summary>
        /// The device's notification switch for this app.
        /// </summary>
        public static bool NotificationsEnabled { get; set; } = true;

        public static Activity CurrentActivity { get; private set; }

        public static Screen Screen { get; } = new Screen();

        internal static HashSet<string> Channels { get; } = new HashSet<string>();

        internal static List<Notification> Tray { get; } = new List<Notification>();

        public static string AppFolder => AppContext.BaseDirectory;

        /// <summary>
        /// The app's private data folder, where the app keeps its database.
        /// </summary>
        public static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        public static XDocument Manifest => manifest ??= XDocument.Load(Path.Combine(AppFolder, "AndroidManifest.xml"));

        public static bool IsMainThread => Thread.CurrentThread == mainThread;

        public static void Print(string line)
        {
            lock (queue)
            {
                Out.WriteLine(line);
            }
        }

        public static void Post(Action action)
        {
            EnsureMainThread();
            queue.Add(action);
        }

        /// <summary>
        /// Runs the action on the main thread and waits for it.
        /// </summary>
        public static void Run(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new TargetInvocationException(error);
        }

        /// <summary>
        /// Starts the app as the launcher does: the activity marked MainLauncher in the app's assembly.
        /// Hands out Firebase's token the first time the app runs on this install.
        /// </summary>
        public static void Launch(Assembly app)
        {
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Do(() => Application.Context.StartActivity(new Intent(Application.Context, launcher)));

            var tokenFile = Path.Combine(DataFolder, PackageFile("fcmtoken"));
            if (!File.Exists(tokenFile))
            {
                var token = "fcm-" + Guid.NewGuid().ToString("N");
                File.WriteAllText(tokenFile, token);
                Deliver(service => service.OnNewToken(token));
            }
        }

        public static string PackageFile(string extension) => Application.Context.PackageName + "." + extension;

        /// <summary>
        /// Delivers a data message to the app's Firebase messaging service, as Firebase does.
        /// </summary>
        public static void Push(IDictionary<string, string> data) => Deliver(service => service.OnMessageReceived(new RemoteMessage(data)));

        static void Deliver(Action<FirebaseMessagingService> call)
        {
            var type = CurrentActivity.GetType().Assembly.GetTypes().First(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
            var service = (FirebaseMessagingService)Activator.CreateInstance(type);
            int baseline = BusyWorkers();
            // Firebase calls the service on a thread of its own, not the main thread.
            System.Threading.Tasks.Task.Run(() => call(service)).Wait();
            Settle(baseline);
        }

        /// <summary>
        /// Runs a step of the user's on the main thread, then waits until the work it started has settled.
        /// </summary>
        public static void Do(Action action)
        {
            int baseline = BusyWorkers();
            Run(action);
            Settle(baseline);
        }

        internal static void StartActivity(Intent intent, Activity from)
        {
            var attribute = intent.Component.GetCustomAttribute<ActivityAttribute>();
            foreach (var name in new[] { attribute?.Theme, attribute?.Label, attribute?.Icon })
                Resources.Resolve(name);

            var activity = (Activity)Activator.CreateInstance(intent.Component);
            if (from != null && from.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                from.Finish();
            CurrentActivity = activity;
            activity.Create(null);
        }

        internal static void PostNotification(Notification notification)
        {
            if (NotificationsEnabled && Channels.Contains(notification.ChannelId))
            {
                lock (Tray)
                {
                    Tray.Add(notification);
                }
            }
        }

        static void EnsureMainThread()
        {
            if (mainThread != null)
                return;
            lock (queue)
            {
                if (mainThread != null)
                    return;
                HttpWatch.Start();
                mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
                mainThread.Start();
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref running, 1);
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Print("crash: " + ex);
                }
                finally
                {
                    Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp());
                    Interlocked.Exchange(ref running, 0);
                }
            }
        }

        static int BusyWorkers()
        {
            ThreadPool.GetMaxThreads(out int max, out _);
            ThreadPool.GetAvailableThreads(out int available, out _);
            return max - available;
        }

        static TimeSpan SinceActivity => Stopwatch.GetElapsedTime(Interlocked.Read(ref lastActivity));

        /// <summary>
        /// Settled: the main thread has been idle a while, no request is in flight and no new work
        /// runs in the pool. Work that sleeps in the pool (the app's delayed tasks) is waited for
        /// at most two seconds.
        /// </summary>
        static void Settle(int baseline)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(20);
                bool mainIdle = queue.Count == 0 && running == 0 && SinceActivity > TimeSpan.FromMilliseconds(60);
                if (!mainIdle)
                    continue;
                if (HttpWatch.InFlight == 0 && ThreadPool.PendingWorkItemCount == 0 && BusyWorkers() <= baseline)
                    return;
                if (SinceActivity > TimeSpan.FromSeconds(2))
                    return;
            }
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
        }
    }

    /// <summary>
    /// Counts the HTTP requests in flight, so that the device knows when the app waits on the network.
    /// </summary>
    class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int inFlight;
        static IDisposable subscription;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start() => subscription ??= DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref inFlight);
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref inFlight);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }

    /// <summary>
    /// The app's Android resources, as the build packs them: values files and drawables.
    /// </summary>
    public static class Resources
    {
        public static string Folder => Path.Combine(Phone.AppFolder, "Resources");

        /// <summary>
        /// Resolves "@style/Name", "@string/name", "@mipmap/name" or "@drawable/name"; a missing
        /// resource fails as the Android build would.
        /// </summary>
        public static string Resolve(string reference)
        {
            if (string.IsNullOrEmpty(reference) || !reference.StartsWith("@"))
                return reference;
            var parts = reference.Substring(1).Split('/');
            string kind = parts[0], name = parts[1];
            if (kind == "mipmap" || kind == "drawable")
                return FindFile(kind, name) ?? throw new InvalidOperationException($"error APT0000: resource {reference} not found");
            var element = Directory.GetFiles(Path.Combine(Folder, "values"), "*.xml")
                .SelectMany(f => XDocument.Load(f).Root.Elements(kind))
                .FirstOrDefault(e => (string)e.Attribute("name") == name);
            if (element == null)
                throw new InvalidOperationException($"error APT0000: resource {reference} not found");
            return kind == "string" ? element.Value : name;
        }

        public static string FindFile(string kind, string name)
        {
            if (!Directory.Exists(Folder))
                return null;
            return Directory.GetDirectories(Folder, kind + "*")
                .SelectMany(d => Directory.GetFiles(d))
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileNameWithoutExtension(name));
        }
    }
}

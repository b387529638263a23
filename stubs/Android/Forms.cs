// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android on a phone):
// Forms.Init, the activity that loads the app, the attribute that exports renderers, and the
// renderer base classes that the app's renderers derive from. Nothing is drawn; Screen.cs shows
// the pages as text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Phone.IsMainThread;

            /// <summary>
            /// This stub always reports the light theme, whatever the device's setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);

            public Ticker CreateTicker() => new MainThreadTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }

            /// <summary>
            /// This stub returns Color.Default for every name.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                    return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }

            /// <summary>
            /// This stub throws NotSupportedException, whereas Forms on Android returns the app's
            /// isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            /// <summary>
            /// This stub prints the address; Forms on Android opens it in another app.
            /// </summary>
            public void OpenUriAction(Uri uri) => Phone.Print($"browser: {uri}");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Phone.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            /// <summary>
            /// This stub prints a line, and the process keeps running.
            /// </summary>
            public void QuitApplication() => Phone.Print("(the app quits)");

            /// <summary>
            /// No real measuring happens in this stub: every view is 40 high, and its width is the
            /// constraint capped at 360.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(widthConstraint, 360), 40));
        }

        class MainThreadTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() =>
                timer = new Timer(_ => Phone.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Makes the platform's renderer for the main page, shows it and sends the app its start.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            ShellRenderer shellRenderer = null;
            if (application.MainPage is Shell shell)
            {
                var type = Registrar.Registered.GetHandlerTypeForObject(shell) ?? typeof(ShellRenderer);
                shellRenderer = (ShellRenderer)Activator.CreateInstance(type, this);
                shellRenderer.Shell = shell;
            }
            Phone.Screen.Attach(application, shellRenderer);
            ((IPageController)application.MainPage).SendAppearing();
            application.SendStart();
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255), (int)(color.A * 255));
    }

    public interface IShellContext
    {
        Context AndroidContext { get; }
        Shell Shell { get; }
    }

    public interface IShellItemRenderer
    {
        ShellItem ShellItem { get; set; }
    }

    public class ShellRenderer : IShellContext, IRegisterable
    {
        readonly Dictionary<ShellItem, IShellItemRenderer> itemRenderers = new Dictionary<ShellItem, IShellItemRenderer>();

        public ShellRenderer(Context context)
        {
            AndroidContext = context;
        }

        public Context AndroidContext { get; }

        public Shell Shell { get; internal set; }

        protected virtual IShellItemRenderer CreateShellItemRenderer(ShellItem shellItem) => new ShellItemRenderer(this);

        internal IShellItemRenderer GetItemRenderer(ShellItem shellItem)
        {
            if (!itemRenderers.TryGetValue(shellItem, out var renderer))
            {
                renderer = CreateShellItemRenderer(shellItem);
                renderer.ShellItem = shellItem;
                itemRenderers[shellItem] = renderer;
            }
            return renderer;
        }
    }

    /// <summary>
    /// The bottom tab bar of a Shell item.
    /// </summary>
    public class ShellItemRenderer : IShellItemRenderer
    {
        public ShellItemRenderer(IShellContext shellContext)
        {
            ShellContext = shellContext;
        }

        protected IShellContext ShellContext { get; }

        public ShellItem ShellItem { get; set; }

        protected virtual void OnTabReselected(ShellSection shellSection)
        {
        }

        /// <summary>
        /// A tap on a tab: the current one is reselected, another is proposed to the Shell.
        /// </summary>
        internal void OnTabTapped(ShellSection shellSection)
        {
            if (shellSection == ShellItem.CurrentItem)
                OnTabReselected(shellSection);
            else
                ((IShellItemController)ShellItem).ProposeSection(shellSection);
        }
    }

    public class CellRenderer : IRegisterable
    {
        protected Cell Cell { get; private set; }

        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            Cell = item;
            var view = GetCellCore(item, convertView, parent, context);
            item.PropertyChanged += (sender, args) => OnCellPropertyChanged(sender, args);
            return view;
        }

        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context) => new ViewGroup();

        protected virtual void OnCellPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// The list tells the row's renderer when the row is selected or deselected.
        /// </summary>
        internal void SendSelectionChanged() => OnCellPropertyChanged(Cell, new PropertyChangedEventArgs("IsSelected"));
    }

    public class ViewCellRenderer : CellRenderer
    {
    }
}

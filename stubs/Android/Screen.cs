// Stand-in for the phone's screen and touch: after each step it prints what the phone would
// show, as text, and it takes typed touches. It reaches the app only as Android and the
// Xamarin.Forms renderers do: through the controllers that Xamarin.Forms offers its platforms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Android.StandIn
{
    public class Screen
    {
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly ConditionalWeakTable<WebView, string> loaded = new ConditionalWeakTable<WebView, string>();
        readonly ConditionalWeakTable<Cell, Tuple<CellRenderer, Android.Views.View>> cells = new ConditionalWeakTable<Cell, Tuple<CellRenderer, Android.Views.View>>();
        readonly ConditionalWeakTable<ListView, object> lists = new ConditionalWeakTable<ListView, object>();
        Application app;
        ShellRenderer shellRenderer;
        int trayShown;

        /// <summary>
        /// One thing that the screen shows; Tap is what a finger on it does.
        /// </summary>
        class Node
        {
            public string Line;
            public string[] Names = new string[0];
            public Action Tap;
            public Cell Cell;
            public ListView List;
            public WebView Web;
        }

        public Shell Shell => app?.MainPage as Shell;

        internal void Attach(Application application, ShellRenderer renderer)
        {
            app = application;
            shellRenderer = renderer;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, args) => alerts.Add(args));
        }

        /// <summary>
        /// Prints the screen.
        /// </summary>
        public void Show()
        {
            Phone.Do(() => Nodes());
            var lines = new List<string>();
            Phone.Run(() => lines = Lines());
            foreach (var line in lines)
                Phone.Print(line);
        }

        /// <summary>
        /// Carries out one typed command and prints the screen; false at "quit".
        /// </summary>
        public bool Execute(string command)
        {
            command = command.Trim();
            int space = command.IndexOf(' ');
            string verb = space < 0 ? command : command.Substring(0, space);
            string rest = space < 0 ? string.Empty : command.Substring(space + 1).Trim();
            switch (verb)
            {
                case "":
                    return true;
                case "quit":
                    return false;
                case "tap":
                    Phone.Do(() => Find(rest, n => n.Tap != null)?.Tap());
                    break;
                case "taps":
                    // Quick taps in a row, each its own touch, without waiting for the screen between them.
                    var count = rest.Split(' ', 2);
                    if (count.Length < 2 || !int.TryParse(count[0], out int times))
                    {
                        Phone.Print("usage: taps N TEXT");
                        break;
                    }
                    Phone.Do(() =>
                    {
                        for (int i = 0; i < times; i++)
                            Phone.Post(() => Find(count[1], n => n.Tap != null)?.Tap());
                    });
                    break;
                case "menu":
                    var parts = rest.Split('|');
                    Phone.Do(() => ContextAction(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : string.Empty));
                    break;
                case "pull":
                    Phone.Do(Pull);
                    break;
                case "back":
                    Phone.Do(Back);
                    break;
                case "link":
                    Phone.Do(() =>
                    {
                        var web = Nodes().FirstOrDefault(n => n.Web != null)?.Web;
                        if (web == null)
                            Phone.Print("no web page is shown");
                        else
                            Load(web, rest);
                    });
                    break;
                case "push":
                    var data = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(rest)
                        .ToDictionary(p => p.Key, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
                    Phone.Push(data);
                    break;
                case "notifications":
                    // The app's switch in the phone's settings: the app goes to the background while
                    // the user turns it, and resumes after.
                    Phone.NotificationsEnabled = rest == "on";
                    Phone.Do(() =>
                    {
                        app.SendSleep();
                        app.SendResume();
                    });
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)));
                    Phone.Do(() => { });
                    break;
                default:
                    Phone.Print($"unknown command: {verb} (tap, taps, menu, pull, back, link, push, notifications, wait, quit)");
                    return true;
            }
            Show();
            return true;
        }

        Node Find(string text, Func<Node, bool> kind)
        {
            var node = Nodes().FirstOrDefault(n => kind(n) && n.Names.Contains(text));
            if (node == null)
                Phone.Print($"nothing to tap: {text}");
            return node;
        }

        void ContextAction(string row, string action)
        {
            var cell = Find(row, n => n.Cell != null)?.Cell;
            var item = cell?.ContextActions.FirstOrDefault(m => m.Text == action);
            if (cell != null && item == null)
                Phone.Print($"no action {action} on {row}");
            ((IMenuItemController)item)?.Activate();
        }

        void Pull()
        {
            var list = Nodes().FirstOrDefault(n => n.List != null && n.List.IsPullToRefreshEnabled)?.List;
            if (list == null)
            {
                Phone.Print("nothing to pull");
                return;
            }
            list.IsRefreshing = true;
            ((IListViewController)list).SendRefreshing();
        }

        /// <summary>
        /// The Back button: a modal page closes, else the Shell goes back; else the app leaves the screen.
        /// </summary>
        void Back()
        {
            // Unlike Android, where a Back that the Shell leaves unhandled closes or backgrounds
            // the activity and Xamarin.Forms then sends the app OnSleep, here the app keeps
            // running and nothing is sent to it beyond the printed line.
            if (Shell.Navigation.ModalStack.Count > 0)
                Shell.Navigation.PopModalAsync();
            else if (!Shell.SendBackButtonPressed())
                Phone.Print("(the app goes to the background)");
        }

        /// <summary>
        /// A web view loads an address: Navigating, then Navigated unless a handler cancelled it.
        /// </summary>
        void Load(WebView web, string url)
        {
            // No page is fetched or drawn: the address is only recorded for the printed line and
            // the two events are raised, and Navigated always reports Success, where a real web
            // view load can fail.
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel)
                return;
            loaded.AddOrUpdate(web, url);
            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
        }

        Page CurrentPage => Shell.Navigation.ModalStack.LastOrDefault() ?? Shell.CurrentPage;

        List<string> Lines()
        {
            var modal = Shell.Navigation.ModalStack.LastOrDefault();
            var lines = new List<string> { "--- " + (modal != null ? "modal " + modal.GetType().Name : Shell.CurrentState.Location.ToString()) };
            if (modal == null)
                lines.Add("tabs: " + string.Join(" | ", Tabs().Select(s => s == Shell.CurrentItem.CurrentItem ? $"*{s.Title}*" : s.Title)));
            lines.AddRange(Nodes().Where(n => n.Line != null).Select(n => n.Line));
            lock (Phone.Tray)
            {
                lines.AddRange(Phone.Tray.Skip(trayShown).Select(n => $"tray: {n.Title}: {n.Text}"));
                trayShown = Phone.Tray.Count;
            }
            return lines;
        }

        IEnumerable<ShellSection> Tabs() => Shell.CurrentItem.Items.Where(s => s.IsVisible);

        /// <summary>
        /// What the screen shows, in page order: alerts on top, the page, then the tab bar.
        /// </summary>
        List<Node> Nodes()
        {
            var nodes = new List<Node>();
            foreach (var alert in alerts.ToList())
            {
                var buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToArray();
                nodes.Add(new Node { Line = $"alert: {alert.Title}: {alert.Message} " + string.Concat(buttons.Select(b => $"[{b}]")) });
                foreach (var button in buttons)
                    nodes.Add(new Node { Names = new[] { button }, Tap = () => { alerts.Remove(alert); alert.SetResult(button == alert.Accept); } });
            }
            if (Shell == null)
                return nodes;
            // A section's renderer makes its page from the content's template when it is shown.
            ((IShellContentController)Shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
            Visit(CurrentPage, nodes);
            if (Shell.Navigation.ModalStack.Count == 0)
            {
                var tabBar = (ShellItemRenderer)shellRenderer.GetItemRenderer(Shell.CurrentItem);
                foreach (var section in Tabs())
                    nodes.Add(new Node { Names = new[] { section.Title }, Tap = () => tabBar.OnTabTapped(section) });
            }
            return nodes;
        }

        void Visit(Element element, List<Node> nodes)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrEmpty(text))
                        nodes.Add(new Node { Line = text, Names = new[] { text } });
                    break;
                case Button button:
                    var name = NameOf(button);
                    nodes.Add(new Node
                    {
                        Line = $"[{(string.IsNullOrEmpty(button.Text) ? name : button.Text)}]",
                        Names = new[] { button.Text, name },
                        Tap = () =>
                        {
                            if (!button.IsEnabled)
                                return;
                            var controller = (IButtonController)button;
                            controller.SendPressed();
                            controller.SendReleased();
                            controller.SendClicked();
                        }
                    });
                    break;
                case Switch toggle:
                    var switchName = NameOf(toggle);
                    nodes.Add(new Node
                    {
                        Line = $"[{(toggle.IsToggled ? "x" : " ")}] {switchName}",
                        Names = new[] { switchName },
                        Tap = () => { if (toggle.IsEnabled) toggle.IsToggled = !toggle.IsToggled; }
                    });
                    break;
                case Image image:
                    var imageLine = ImageLine(image.Source);
                    if (imageLine != null)
                        nodes.Add(new Node { Line = imageLine });
                    break;
                case WebView web:
                    if (!loaded.TryGetValue(web, out _))
                    {
                        loaded.Add(web, null);
                        web.PropertyChanged += (sender, args) =>
                        {
                            if (args.PropertyName == WebView.SourceProperty.PropertyName && web.Source is UrlWebViewSource changed)
                                Load(web, changed.Url);
                        };
                        if (web.Source is UrlWebViewSource source)
                            Load(web, source.Url);
                    }
                    loaded.TryGetValue(web, out var address);
                    nodes.Add(new Node { Line = "web " + address, Web = web });
                    break;
                case ListView list:
                    VisitList(list, nodes);
                    break;
                case CollectionView collection:
                    VisitCollection(collection, nodes);
                    break;
                case ContentPage page:
                    // The page has a renderer now, so what it deferred (its alerts) goes ahead.
                    page.IsPlatformEnabled = true;
                    Visit(page.Content, nodes);
                    break;
                case ILayoutController layout:
                    foreach (var child in layout.Children)
                        Visit(child, nodes);
                    break;
            }
        }

        void VisitList(ListView list, List<Node> nodes)
        {
            if (!lists.TryGetValue(list, out _))
            {
                // The list tells a row's renderer when the row is selected or deselected.
                object selected = list.SelectedItem;
                lists.Add(list, null);
                list.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName != ListView.SelectedItemProperty.PropertyName)
                        return;
                    foreach (Cell cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
                        if ((cell.BindingContext == selected || cell.BindingContext == list.SelectedItem) && cells.TryGetValue(cell, out var rendered))
                            rendered.Item1.SendSelectionChanged();
                    selected = list.SelectedItem;
                };
            }
            int index = 0;
            foreach (Cell cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
            {
                int row = index++;
                if (!cells.TryGetValue(cell, out var rendered) && Registrar.Registered.GetHandlerTypeForObject(cell) is Type type
                    && typeof(CellRenderer).IsAssignableFrom(type))
                {
                    var renderer = (CellRenderer)Activator.CreateInstance(type);
                    // GetCell gets no convertView and no parent, whereas Android's list adapter
                    // passes the list's parent view and recycled row views; only the background of
                    // the returned view is read from it later.
                    rendered = Tuple.Create(renderer, renderer.GetCell(cell, null, null, Phone.CurrentActivity));
                    cells.Add(cell, rendered);
                }
                var parts = new List<Node>();
                Visit((cell as ViewCell)?.View, parts);
                var line = "row: " + string.Join(" | ", parts.Where(p => p.Line != null).Select(p => p.Line));
                if (rendered?.Item2.Background is Android.Graphics.Drawables.ColorDrawable background)
                    line += $" (background {background})";
                nodes.Add(new Node
                {
                    Line = line,
                    Names = parts.SelectMany(p => p.Names).ToArray(),
                    Cell = cell,
                    List = list,
                    Tap = () => ((IListViewController)list).NotifyRowTapped(row, cell)
                });
            }
            if (index == 0)
                nodes.Add(new Node { List = list });
        }

        void VisitCollection(CollectionView collection, List<Node> nodes)
        {
            // Every pass builds fresh views from the template for each item, where the Android
            // renderer recycles item views; the item's Tap also sets SelectedItem whatever
            // SelectionMode is, while the Android renderer lets taps select only when
            // SelectionMode is not None.
            foreach (var item in collection.ItemsSource ?? new object[0])
            {
                var template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, collection) : collection.ItemTemplate;
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                var parts = new List<Node>();
                Visit(view, parts);
                nodes.Add(new Node
                {
                    Line = "item: " + string.Join(" | ", parts.Where(p => p.Line != null).Select(p => p.Line)),
                    Names = parts.SelectMany(p => p.Names).ToArray(),
                    Tap = () => collection.SelectedItem = item
                });
            }
        }

        /// <summary>
        /// An image by its file (a drawable of the app) or its embedded resource name; "missing"
        /// where the app holds no such resource.
        /// </summary>
        static string ImageLine(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    // Images are never decoded or drawn; the line only says whether a drawable or
                    // manifest resource of that name exists.
                    return $"image {file.File}" + (Resources.FindFile("drawable", file.File) == null ? " (missing)" : string.Empty);
                case StreamImageSource stream:
                    var (name, assembly) = ResourceOf(stream.Stream, 0);
                    if (name == null)
                        return null;
                    return $"image {name}" + (assembly?.GetManifestResourceNames().Contains(name) == true ? string.Empty : " (missing)");
                default:
                    return null;
            }
        }

        /// <summary>
        /// ImageSource.FromResource keeps the resource's name and assembly in its stream's closure.
        /// </summary>
        static (string, Assembly) ResourceOf(Delegate stream, int depth)
        {
            var target = stream?.Target;
            if (target == null || depth > 3)
                return (null, null);
            var fields = target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var name = fields.FirstOrDefault(f => f.FieldType == typeof(string))?.GetValue(target) as string;
            var assembly = fields.FirstOrDefault(f => f.FieldType == typeof(Assembly))?.GetValue(target) as Assembly;
            if (name != null || assembly != null)
                return (name, assembly);
            foreach (var inner in fields.Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
            {
                var found = ResourceOf((Delegate)inner.GetValue(target), depth + 1);
                if (found.Item1 != null || found.Item2 != null)
                    return found;
            }
            return (null, null);
        }

        /// <summary>
        /// The x:Name of an element: the field that the page or view's XAML made for it.
        /// </summary>
        static string NameOf(Element element)
        {
            if (!string.IsNullOrEmpty(element.StyleId))
                return element.StyleId;
            for (var owner = element.Parent; owner != null; owner = owner.Parent)
            {
                var field = owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(f => f.FieldType.IsInstanceOfType(element) && f.GetValue(owner) == element);
                if (field != null)
                    return field.Name;
            }
            return element.GetType().Name;
        }
    }
}

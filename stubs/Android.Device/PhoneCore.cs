// Stand-in for the phone: its inside. Each start loads it, with the head, the app, the stand-ins
// and Forms, into a load context of its own (see Phone), so every start is a fresh app process. It
// runs the app on the Android stand-in's main thread, makes pages appear, creates the exported
// renderers, and shows the screen as text and takes taps and typing as a person gives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Switch = Xamarin.Forms.Switch;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Android.Device
{
    sealed class PhoneCore : IDisposable
    {
        const int QuietMilliseconds = 200;

        readonly HttpWatch http = new HttpWatch();
        readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        readonly ConditionalWeakTable<ItemsView, Rows> rows = new ConditionalWeakTable<ItemsView, Rows>();
        readonly ConditionalWeakTable<WebView, WebPage> webPages = new ConditionalWeakTable<WebView, WebPage>();
        readonly ConditionalWeakTable<DatePicker, object> hookedPickers = new ConditionalWeakTable<DatePicker, object>();
        List<Page> shown = new List<Page>();
        DatePicker openPicker;
        Looper looper;

        public bool Killed => ActivityThread.Killed;

        public bool Closed => ActivityThread.Closed;

        public string Crash => looper?.Crash?.ToString();

        public bool Ended => Killed || Closed || looper?.Crash != null;

        /// <summary>Launches the head's launcher activity as Android does and waits until the app has settled.</summary>
        public void Start(string apiBaseUrl, string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            ActivityThread.DataFolder = dataFolder;
            SecureStorage.Folder = dataFolder;
            BralaNix.App.BaseAddress = apiBaseUrl;
            looper = Looper.PrepareMainLooper();
            looper.Idle += Frame;
            var head = Assembly.Load("BralaNix.Droid");
            var launcher = head.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            ActivityThread.Launch(launcher);
            Settle(10000);
        }

        /// <summary>
        /// Waits until the app has settled: nothing queued on the main thread, no HTTP request
        /// open and the screen unchanged for a short while; or until the timeout.
        /// </summary>
        public void Settle(int timeoutMilliseconds)
        {
            var clock = Stopwatch.StartNew();
            string last = null;
            long since = 0;
            while (clock.ElapsedMilliseconds < timeoutMilliseconds && !Ended)
            {
                if (looper.IsIdle && http.Open == 0)
                {
                    string screen = Screen();
                    if (screen != last)
                    {
                        last = screen;
                        since = clock.ElapsedMilliseconds;
                    }
                    else if (clock.ElapsedMilliseconds - since >= QuietMilliseconds)
                    {
                        return;
                    }
                }
                else
                {
                    last = null;
                }
                Thread.Sleep(20);
            }
        }

        public string Screen()
        {
            if (looper.Crash != null)
                return "(the app crashed)\n" + looper.Crash;
            if (Killed)
                return "(the app has ended: Process.KillProcess)";
            if (Closed)
                return "(the app has closed: no activity is left)";
            try
            {
                return looper.Send(Describe);
            }
            catch (InvalidOperationException) when (Ended)
            {
                return Screen();
            }
        }

        public void Tap(string target)
        {
            var action = OnMain(() => TapAction(target));
            if (action != null)
                looper.Post(action);
        }

        /// <summary>True if a text field shown has this x:Name or placeholder.</summary>
        public bool IsField(string target)
        {
            return OnMain(() => TouchRoots().SelectMany(root => Walk(root, true)).OfType<InputView>().Any(e => IsField(e, target)));
        }

        static bool IsField(InputView input, string target)
        {
            return input.StyleId == target || Placeholder(input) == target;
        }

        public void Type(string target, string text)
        {
            var entry = OnMain(() =>
            {
                var found = Find(target, e => e is InputView input && IsField(input, target));
                if (!(found.Element is InputView input2))
                    throw new ArgumentException($"'{target}' is not a text field.");
                return input2;
            });
            looper.Post(() =>
            {
                if (!entry.IsEnabled || entry.IsReadOnly)
                    return;
                // The field takes no more than its MaxLength, as Android's does.
                if (text.Length > entry.MaxLength)
                    text = text.Substring(0, entry.MaxLength);
                entry.Text = text;
            });
        }

        public void Date(string target, DateTime date)
        {
            var picker = OnMain(() =>
            {
                var found = Shown().SelectMany(root => Walk(root, false)).OfType<DatePicker>().FirstOrDefault(p => p.StyleId == target);
                if (found == null)
                    throw new ArgumentException($"No date picker named '{target}' on the screen.");
                if (found != openPicker && !IsShown(found))
                    throw new ArgumentException($"The date picker '{target}' is not open.");
                return found;
            });
            looper.Post(() =>
            {
                if (openPicker == picker)
                    openPicker = null;
                // The date dialog offers only the dates between the picker's bounds.
                picker.Date = date.Date < picker.MinimumDate ? picker.MinimumDate : date.Date > picker.MaximumDate ? picker.MaximumDate : date.Date;
            });
        }

        public void Back()
        {
            looper.Post(() =>
            {
                var dialog = UserDialogs.Pending.LastOrDefault();
                if (dialog != null)
                    dialog.Answer(false);
                else if (openPicker != null)
                    openPicker = null;
                else if (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync();
                else
                    ActivityThread.Current?.OnBackPressed();
            });
        }

        public void Answer(bool yes)
        {
            var dialog = UserDialogs.Pending.LastOrDefault() ?? throw new InvalidOperationException("No dialog is open.");
            looper.Post(() => dialog.Answer(yes));
        }

        public void Network(bool online)
        {
            looper.Post(() => Connectivity.SetNetworkAccess(online ? NetworkAccess.Internet : NetworkAccess.None));
        }

        /// <summary>Each renderer on the screen: its type, its element and its native control.</summary>
        public string[] Renderers()
        {
            return OnMain(() =>
            {
                var list = new List<string>();
                foreach (var element in Shown().SelectMany(root => Walk(root, false)).OfType<VisualElement>())
                {
                    if (renderers.TryGetValue(element, out var renderer))
                        list.Add($"{renderer.GetType().Name} {NameOf(element)}: {renderer}");
                }
                return list.ToArray();
            });
        }

        public string[] OpenedUris()
        {
            return ActivityThread.OpenedUris.Select(u => u.ToString()).ToArray();
        }

        public void Dispose()
        {
            looper?.Quit();
            http.Dispose();
        }

        T OnMain<T>(Func<T> function)
        {
            if (Ended)
                throw new InvalidOperationException(Screen());
            return looper.Send(function);
        }

        // ---- the frame: what Android does when the main thread has nothing else to do ----

        void Frame()
        {
            var app = Xamarin.Forms.Application.Current;
            if (app?.MainPage == null)
                return;
            var chain = PageChain(app);
            foreach (var page in Enumerable.Reverse(shown))
            {
                if (!chain.Contains(page))
                    page.SendDisappearing();
            }
            foreach (var page in chain)
            {
                // A page already on screen is not sent Appearing again.
                if (!shown.Contains(page))
                    page.SendAppearing();
            }
            shown = chain;
            foreach (var element in Shown().SelectMany(root => Walk(root, false)).ToList())
            {
                if (element is VisualElement visual)
                    Attach(visual);
                if (element is WebView web)
                    Load(web);
                if (element is DatePicker picker)
                    Hook(picker);
            }
        }

        /// <summary>The pages on screen, from the main page down to the page shown.</summary>
        static List<Page> PageChain(Xamarin.Forms.Application app)
        {
            var chain = new List<Page>();
            for (var page = app.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            return chain;
        }

        /// <summary>The page shown and the popups above it.</summary>
        IEnumerable<Element> Shown()
        {
            if (shown.Count > 0)
                yield return shown[shown.Count - 1];
            foreach (var popup in PopupNavigation.Instance.PopupStack)
                yield return popup;
        }

        /// <summary>What takes touches: the top popup, which covers the page, else the page shown.</summary>
        IEnumerable<Element> TouchRoots()
        {
            Element root = PopupNavigation.Instance.PopupStack.LastOrDefault() ?? (Element)shown.LastOrDefault();
            return root == null ? Enumerable.Empty<Element>() : new[] { root };
        }

        void Attach(VisualElement element)
        {
            if (renderers.TryGetValue(element, out _))
                return;
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
                return;
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, (Android.Content.Context)ActivityThread.Current ?? Forms.Context);
            renderers.Add(element, renderer);
            renderer.SetElement(element);
        }

        void Hook(DatePicker picker)
        {
            if (hookedPickers.TryGetValue(picker, out _))
                return;
            hookedPickers.Add(picker, null);
            // Focusing a date picker opens its date dialog; unfocusing closes it.
            picker.FocusChangeRequested += (sender, e) =>
            {
                if (e.Focus)
                    openPicker = picker;
                else if (openPicker == picker)
                    openPicker = null;
                e.Result = true;
            };
        }

        void Load(WebView web)
        {
            var page = webPages.GetOrCreateValue(web);
            if (page.Source == web.Source)
                return;
            page.Source = web.Source;
            page.Text = null;
            if (web.Source == null)
                return;
            string url = web.Source is UrlWebViewSource source ? source.Url : "about:blank";
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel)
                return;
            string html = (web.Source as HtmlWebViewSource)?.Html;
            const string assets = "file:///android_asset/";
            if (html == null && url.StartsWith(assets, StringComparison.Ordinal))
            {
                string path = Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(assets.Length));
                if (File.Exists(path))
                    html = File.ReadAllText(path);
            }
            page.Url = url;
            page.Text = html == null ? null : TextOf(html);
            var result = html == null ? WebNavigationResult.Failure : WebNavigationResult.Success;
            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, result));
        }

        /// <summary>The text a web page shows, one line per block.</summary>
        static string[] TextOf(string html)
        {
            html = Regex.Replace(html, @"<(head|script|style)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<br\s*/?>|</(p|h\d|li|div|tr|title)>", "\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<[^>]*>", "");
            return WebUtility.HtmlDecode(html).Split('\n')
                .Select(line => Regex.Replace(line, @"\s+", " ").Trim())
                .Where(line => line.Length > 0)
                .ToArray();
        }

        // ---- the visual tree ----

        /// <summary>The element and those under it, in screen order; only the visible ones if asked.</summary>
        IEnumerable<Element> Walk(Element element, bool visibleOnly)
        {
            if (visibleOnly && element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in Children(element))
            {
                foreach (var e in Walk(child, visibleOnly))
                    yield return e;
            }
        }

        IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ListView list:
                    return RowsOf(list);
                case ItemsView items:
                    return RowsOf(items);
                case ViewCell cell:
                    return cell.View == null ? Enumerable.Empty<Element>() : new Element[] { cell.View };
                case Label _:
                case Button _:
                case InputView _:
                    return Enumerable.Empty<Element>();
                default:
                    return ((IElementController)element).LogicalChildren.Where(e => e is VisualElement).ToList();
            }
        }

        /// <summary>The rows of a list: a ListView's cells, or the views made from an items view's template.</summary>
        IEnumerable<Element> RowsOf(Element list)
        {
            if (list is ListView listView)
                return ((ITemplatedItemsView<Cell>)listView).TemplatedItems.Cast<Element>().ToList();
            var itemsView = (ItemsView)list;
            var cached = rows.GetOrCreateValue(itemsView);
            List<object> items;
            try
            {
                items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            }
            catch (InvalidOperationException)
            {
                // The list changed while being read: the next frame reads it again.
                return cached.Views;
            }
            if (cached.Template == itemsView.ItemTemplate && cached.Items.SequenceEqual(items))
                return cached.Views;
            var views = new List<View>();
            foreach (var item in items)
            {
                int index = cached.Items.IndexOf(item);
                views.Add(index >= 0 && cached.Template == itemsView.ItemTemplate ? cached.Views[index] : Row(itemsView, item));
            }
            cached.Items = items;
            cached.Views = views;
            cached.Template = itemsView.ItemTemplate;
            return views;
        }

        static View Row(ItemsView owner, object item)
        {
            var content = owner.ItemTemplate?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = owner;
            return view;
        }

        bool IsShown(Element element)
        {
            var roots = Shown().ToList();
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsVisible)
                    return false;
                if (roots.Contains(e))
                    return true;
            }
            return false;
        }

        // ---- the screen ----

        string Describe()
        {
            var lines = new List<string>();
            var dialog = UserDialogs.Pending.LastOrDefault();
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var page = shown.LastOrDefault();
            if (dialog != null)
            {
                lines.Add(dialog.Title == null ? "== dialog ==" : $"== dialog: {dialog.Title} ==");
                if (!string.IsNullOrEmpty(dialog.Message))
                    lines.Add(dialog.Message);
                lines.Add(dialog.CancelText == null ? $"[{dialog.OkText}]" : $"[{dialog.OkText}] [{dialog.CancelText}]");
            }
            else if (openPicker != null)
            {
                lines.Add($"== date dialog {NameOf(openPicker)}: {openPicker.Date:yyyy-MM-dd} ==");
            }
            else if (popup != null)
            {
                lines.Add($"== popup {popup.GetType().Name} ==");
                Describe(popup, lines);
            }
            else if (page != null)
            {
                lines.Add(string.IsNullOrEmpty(page.Title) ? $"== {page.GetType().Name} ==" : $"== {page.GetType().Name}: {page.Title} ==");
                Describe(page, lines);
            }
            else
            {
                lines.Add("(no page yet)");
            }
            if (UserDialogs.Loading != null)
                lines.Insert(1, $"(loading: {UserDialogs.Loading})");
            return string.Join("\n", lines);
        }

        void Describe(Element element, List<string> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            string text = Show(element);
            if (text != null)
                lines.Add(text);
            if (element is ListView || element is ItemsView)
            {
                var all = Children(element).ToList();
                var rowList = RowsOf(element).ToList();
                foreach (var child in all)
                {
                    if (!rowList.Contains(child))
                    {
                        Describe(child, lines);
                        continue;
                    }
                    var rowLines = new List<string>();
                    Describe(child, rowLines);
                    if (rowLines.Count > 0)
                        lines.Add("- " + string.Join(" | ", rowLines));
                }
                if (rowList.Count == 0 && element is ItemsView empty && empty.EmptyView != null)
                {
                    if (empty.EmptyView is View emptyView)
                        Describe(emptyView, lines);
                    else
                        lines.Add(empty.EmptyView.ToString());
                }
                return;
            }
            foreach (var child in Children(element))
                Describe(child, lines);
        }

        /// <summary>How one element shows on the screen, or null for one that shows nothing of its own.</summary>
        string Show(Element element)
        {
            string name = element.StyleId;
            switch (element)
            {
                case Label label:
                    string text = TextOf(label);
                    return string.IsNullOrWhiteSpace(text) ? null : text;
                case Button button:
                    return $"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)");
                case ImageButton imageButton:
                    return $"[image {SourceOf(imageButton.Source)}]" + (imageButton.IsEnabled ? "" : " (disabled)");
                case Image image:
                    return image.Source == null ? null : $"(image {SourceOf(image.Source)})";
                case Entry entry:
                    return $"entry {Field(name, entry.Text, entry.Placeholder, entry.IsPassword)}" + (entry.IsEnabled ? "" : " (disabled)");
                case CheckBox check:
                    return (check.IsChecked ? "[x]" : "[ ]") + (name == null ? "" : " " + name) + (check.IsEnabled ? "" : " (disabled)");
                case Switch toggle:
                    return $"switch{(name == null ? "" : " " + name)}: {(toggle.IsToggled ? "on" : "off")}";
                case DatePicker date:
                    return $"date{(name == null ? "" : " " + name)}: {date.Date:yyyy-MM-dd}";
                case ActivityIndicator spinner:
                    return spinner.IsRunning ? "(busy)" : null;
                case WebView web:
                    webPages.TryGetValue(web, out var page);
                    return page?.Text == null ? "(web page: nothing loaded)" : string.Join("\n", page.Text);
                case Microcharts.Forms.ChartView chart:
                    // Nothing is drawn: the chart shows as its entries' labels and value labels.
                    return chart.Chart == null ? null : "(chart: " + string.Join("; ", chart.Chart.Entries.Select(e => e.Label + " " + e.ValueLabel)) + ")";
                case Frame frame when frame.IsSet(VisualElement.BackgroundColorProperty) && frame.BackgroundColor != Color.White && frame.BackgroundColor != Color.Transparent && InRow(frame):
                    // A row's coloured frame (e.g. a status badge) shows its colour; a white card shows none.
                    return $"(frame {ColorName(frame.BackgroundColor)})";
                default:
                    return null;
            }
        }

        static bool InRow(Element element)
        {
            for (var e = element.Parent; e != null; e = e.Parent)
            {
                if (e is ViewCell || e is ItemsView)
                    return true;
            }
            return false;
        }

        static string ColorName(Color color)
        {
            var named = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.FieldType == typeof(Color) && f.Name != nameof(Color.Default) && color.Equals(f.GetValue(null)));
            return named?.Name ?? color.ToHex();
        }

        static string Field(string name, string text, string placeholder, bool password)
        {
            if (name == null)
                name = $"({placeholder})";
            else if (string.IsNullOrEmpty(text))
                return $"{name}: ({placeholder})";
            return string.IsNullOrEmpty(text) ? name : password ? $"{name}: {new string('*', text.Length)}" : $"{name}: {text}";
        }

        static string TextOf(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        static string SourceOf(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                default:
                    return source?.GetType().Name;
            }
        }

        static string Placeholder(InputView input)
        {
            return (input as Entry)?.Placeholder;
        }

        static string NameOf(Element element)
        {
            return element.StyleId ?? (element is InputView input ? Placeholder(input) : null) ?? element.GetType().Name;
        }

        // ---- touch ----

        struct Found
        {
            public Element Element;
            public Span Span;
        }

        /// <summary>
        /// The element the target names: an x:Name on the screen, else the first element showing
        /// that text (a label, one of its spans, a button, an image's source, a field's placeholder),
        /// the first that prefer holds for where several show it.
        /// </summary>
        Found Find(string target, Func<Element, bool> also = null, Func<Found, bool> prefer = null)
        {
            var visible = TouchRoots().SelectMany(root => Walk(root, true)).ToList();
            var byName = visible.FirstOrDefault(e => e.StyleId == target || (also != null && also(e)));
            if (byName != null)
                return new Found { Element = byName };
            foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                var matches = new List<Found>();
                foreach (var element in visible)
                {
                    var span = (element as Label)?.FormattedText?.Spans.FirstOrDefault(s => string.Equals(s.Text?.Trim(), target, comparison));
                    if (span != null)
                        matches.Add(new Found { Element = element, Span = span });
                    else if (Texts(element).Any(t => string.Equals(t?.Trim(), target, comparison)))
                        matches.Add(new Found { Element = element });
                }
                if (matches.Count > 0)
                    return matches.Where(f => prefer != null && prefer(f)).DefaultIfEmpty(matches[0]).First();
            }
            var hidden = Shown().Select(root => root.FindByName(target)).OfType<Element>().FirstOrDefault();
            if (hidden != null)
                throw new ArgumentException($"'{target}' is not shown.\n{Describe()}");
            throw new ArgumentException($"Nothing named or showing '{target}' on the screen.\n{Describe()}");
        }

        static IEnumerable<string> Texts(Element element)
        {
            switch (element)
            {
                case Label label:
                    yield return TextOf(label);
                    break;
                case Button button:
                    yield return button.Text;
                    break;
                case ImageButton imageButton:
                    yield return SourceOf(imageButton.Source);
                    yield return Path.GetFileNameWithoutExtension(SourceOf(imageButton.Source) ?? "");
                    break;
                case Image image:
                    yield return SourceOf(image.Source);
                    yield return Path.GetFileNameWithoutExtension(SourceOf(image.Source) ?? "");
                    break;
                case InputView input:
                    yield return Placeholder(input);
                    break;
            }
        }

        /// <summary>What a tap on the target does, found on the main thread and run later as a touch event.</summary>
        Action TapAction(string target)
        {
            var dialog = UserDialogs.Pending.LastOrDefault();
            if (dialog != null)
            {
                if (target == dialog.OkText)
                    return () => dialog.Answer(true);
                if (target == dialog.CancelText)
                    return () => dialog.Answer(false);
                throw new ArgumentException($"A dialog is open: answer it.\n{Describe()}");
            }
            if (openPicker != null)
                throw new ArgumentException($"A date dialog is open: pick a date or go back.\n{Describe()}");
            var action = TouchAction(Find(target, prefer: f => TouchAction(f) != null));
            return action == Ignored ? null : action;
        }

        static readonly Action Ignored = () => { };

        /// <summary>What a touch on the found element does; Ignored on a disabled one, null if nothing takes it.</summary>
        Action TouchAction(Found found)
        {
            if (found.Span != null && found.Span.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                var label = (View)found.Element;
                var spanTaps = found.Span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                return () => spanTaps.ForEach(t => t.SendTapped(label));
            }
            // The touch goes to the innermost element that takes it: the element or the nearest
            // parent; a disabled one takes it and does nothing.
            for (var element = found.Element; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsEnabled)
                    return Ignored;
                switch (element)
                {
                    case Button button:
                        return button.SendClicked;
                    case ImageButton imageButton:
                        return imageButton.SendClicked;
                    case CheckBox check:
                        return () => check.IsChecked = !check.IsChecked;
                    case Switch toggle:
                        return () => toggle.IsToggled = !toggle.IsToggled;
                    case Cell cell when cell.Parent is ListView list:
                        return () =>
                        {
                            int index = ((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(cell);
                            if (index >= 0)
                                list.NotifyRowTapped(index, cell);
                        };
                }
                if (element is View view)
                {
                    var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps.Count > 0)
                        return () => taps.ForEach(t => t.SendTapped(view));
                    if (view.Parent is SelectableItemsView items && items.SelectionMode != SelectionMode.None && RowsOf(items).Contains(view))
                        return () => items.SelectedItem = view.BindingContext;
                }
                if (element is Page)
                    break;
            }
            return null;
        }

        sealed class Rows
        {
            public List<object> Items = new List<object>();
            public List<View> Views = new List<View>();
            public DataTemplate Template;
        }

        sealed class WebPage
        {
            public WebViewSource Source;
            public string Url;
            public string[] Text;
        }
    }

    /// <summary>Counts the HTTP requests open in this process, through HttpClient's diagnostic events.</summary>
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
    {
        // Both events of a request carry it, whether it ends with a response or an exception.
        const string RequestActivity = "System.Net.Http.HttpRequestOut";

        readonly HashSet<object> open = new HashSet<object>();
        readonly List<IDisposable> subscriptions = new List<IDisposable>();

        public HttpWatch()
        {
            subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));
        }

        public int Open
        {
            get { lock (open) return open.Count; }
        }

        public void Dispose()
        {
            lock (subscriptions)
            {
                subscriptions.ForEach(s => s.Dispose());
                subscriptions.Clear();
            }
        }

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                lock (subscriptions)
                    subscriptions.Add(listener.Subscribe(this, name => name.StartsWith(RequestActivity, StringComparison.Ordinal)));
            }
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
        {
            var request = e.Value?.GetType().GetProperty("Request")?.GetValue(e.Value);
            if (request == null)
                return;
            lock (open)
            {
                if (e.Key == RequestActivity + ".Start")
                    open.Add(request);
                else if (e.Key == RequestActivity + ".Stop")
                    open.Remove(request);
            }
        }

        void IObserver<DiagnosticListener>.OnCompleted()
        {
        }

        void IObserver<DiagnosticListener>.OnError(Exception error)
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnCompleted()
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnError(Exception error)
        {
        }
    }
}

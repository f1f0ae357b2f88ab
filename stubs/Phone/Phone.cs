// Stand-in for the phone (what the Android project did): starts the QuariTor app headless, gives it
// the platform's toast and card scanner, prints each screen as text and takes one action a line.
//   dotnet run --project stubs/Phone [-- --link URL] [--platform iOS]     (API address: QUARITOR_API)
using System.Globalization;
using System.Reflection;
using System.Text;
using BelsaDex.CreditCard;
using BelsaDex.ToastMessages;
using QuariTor.Events;
using QuariTor.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace QuariTor.Phone
{
    public class Phone
    {
        static Phone s_current;
        readonly StringBuilder _log = new();
        UiLoop _loop;
        Page _shown;
        bool _scanning;

        public HeadlessPlatform Platform { get; private set; }
        public App App { get; private set; }

        public static void Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            var link = Arg("--link") is string url ? new AppLink { Link = new Uri(url) } : null;
            var loop = new UiLoop();
            loop.Run(async () =>
            {
                var phone = await Start(loop, link, Arg("--platform") ?? Device.Android);
                Console.Write(phone.Screen());
                string line;
                while ((line = await Task.Run(Console.In.ReadLine)) != null && line.Trim() != "quit")
                    Console.Write(await phone.Do(line));
                phone.App.SendSleep();
            });
        }

        /// <summary>
        /// What LoadApplication(new App(link)) did on the phone, with the platform's services.
        /// </summary>
        public static async Task<Phone> Start(UiLoop loop, AppLink link = null, string platform = Device.Android)
        {
            if (s_current != null)
            {
                MessagingCenter.Unsubscribe<App, AppLink>(s_current.App, "ResetPasswordEvent");
                MessagingCenter.Unsubscribe<Net.AuthenticatedHttpClientHandler>(s_current.App, "UnauthorizedEvent");
                await PopupNavigation.PopAllAsync();
            }
            var phone = s_current = new Phone { _loop = loop, Platform = HeadlessPlatform.Install(loop) };
            phone.Platform.RuntimePlatform = platform;
            phone.Platform.OnOpenUri = uri => phone._log.AppendLine($"open: {uri}");
            DependencyService.Register<IMessage, Toast>();
            DependencyService.Register<ICardService, CardScanner>();
            phone.App = new App(link);
            HeadlessPlatform.Attach(phone.App);
            phone.App.SendStart();
            await phone.Settle();
            return phone;
        }

        class Toast : IMessage
        {
            public void LongAlert(string message) => s_current._log.AppendLine($"toast: {message}");
            public void ShortAlert(string message) => LongAlert(message);
        }

        /// <summary>
        /// The camera: after StartCapture it reads the card that the scan action holds up to it.
        /// </summary>
        class CardScanner : ICardService
        {
            public void StartCapture()
            {
                s_current._scanning = true;
                s_current._log.AppendLine("camera: hold a card up (scan NUMBER MM/YY)");
            }

            public string GetCardNumber() => Card?.CardNumber;
            public string GetCardholderName() => "";
            public string GetCardExpiryMonth() => Card?.ExpireyMonth.ToString();
            public string GetCardExpiryYear() => Card?.ExpireyYear.ToString();
            public static CreditCardModel Card { get; set; }
        }

        /// <summary>
        /// On a device the Forms platform raises Appearing and Disappearing as pages change; here
        /// only Settle raises them, after the loop goes idle, so a page that is current between two
        /// settles but not at one of them gets neither.
        /// </summary>
        async Task Settle()
        {
            for (var i = 0; i < 10; i++)
            {
                if (!await _loop.Idle())
                    _log.AppendLine("(the app is still busy)");
                var page = CurrentPage();
                if (page == _shown)
                    return;
                _shown?.SendDisappearing();
                _shown = page;
                page.SendAppearing();
            }
        }

        /// <summary>
        /// Runs one action and answers what the phone showed meanwhile (toasts, opened links), then
        /// the screen.
        /// </summary>
        public async Task<string> Do(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "show": break;
                    case "tap": Tap(rest); break;
                    case "type": Type(rest); break;
                    case "paste": var (pasted, clip) = Split<Entry>(rest); pasted.Text = clip; break;
                    case "pick": var (picker, item) = Split<Picker>(rest); picker.SelectedIndex = picker.Items.IndexOf(item); break;
                    case "toggle": var toggle = Find<Switch>(rest); toggle.IsToggled = !toggle.IsToggled; break;
                    case "date": var (datePicker, date) = Split<DatePicker>(rest); datePicker.Date = DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture); break;
                    case "time": var (timePicker, time) = Split<TimePicker>(rest); timePicker.Time = TimeSpan.ParseExact(time, @"hh\:mm", CultureInfo.InvariantCulture); break;
                    case "back": await Back(); break;
                    case "menu": (Application.Current.MainPage as MasterDetailPage ?? throw new ActionException("no menu on this screen")).IsPresented = true; break;
                    case "link": MessagingCenter.Send(App, "ResetPasswordEvent", new AppLink { Link = new Uri(rest) }); break;
                    case "web": Web(rest); break;
                    case "scan": Scan(rest.Split(' ')[0], rest.Split(' ').Last()); break;
                    case "wait": await Task.Delay(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture))); break;
                    default: _log.AppendLine($"? unknown action: {parts[0]}"); break;
                }
            }
            catch (Exception e) when (e is ActionException || e is FormatException)
            {
                _log.AppendLine($"? {e.Message}");
            }
            await Settle();
            var shown = _log + Screen();
            _log.Clear();
            return shown;
        }

        class ActionException : Exception
        {
            public ActionException(string message) : base(message) { }
        }

        static Page CurrentPage()
        {
            Page page = Application.Current.MainPage;
            if (page.Navigation.ModalStack.Count > 0)
                page = page.Navigation.ModalStack.Last();
            while (true)
            {
                var inner = page switch
                {
                    MasterDetailPage m => m.IsPresented ? m.Master : m.Detail,
                    NavigationPage n => n.CurrentPage,
                    TabbedPage t => t.CurrentPage,
                    _ => null
                };
                if (inner == null)
                    return page;
                page = inner;
            }
        }

        static PopupPage TopPopup => PopupNavigation.PopupStack.LastOrDefault();

        /// <summary>
        /// The title, each visible element in order, then the popup on top and any alert.
        /// </summary>
        public string Screen()
        {
            var page = CurrentPage();
            var screen = new StringBuilder($"== {page.Title} ==\n");
            foreach (var line in Lines(page))
                screen.AppendLine(line);
            if (TopPopup != null)
                screen.AppendLine("-- popup --").AppendJoin("", Lines(TopPopup).Select(l => l + "\n"));
            if (Platform.PendingAlert is AlertArguments alert)
                screen.AppendLine($"-- alert -- {alert.Title}: {alert.Message} <{alert.Accept}> <{alert.Cancel}>");
            return screen.ToString();
        }

        IEnumerable<string> Lines(Element root)
        {
            var names = Names(root);
            string Name(Element e, string fallback) => names.TryGetValue(e, out var name) ? name : fallback;
            bool InRow(Element e) => e != root && e.Parent != null && e.Parent != root && (e.Parent is ViewCell || InRow(e.Parent));
            foreach (var e in Elements(root).Where(e => !InRow(e)))
            {
                switch (e)
                {
                    case Label label when !string.IsNullOrEmpty(Text(label)):
                        yield return Text(label);
                        break;
                    case Entry entry:
                        yield return $"[{entry.Placeholder ?? Name(entry, "entry")}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]";
                        break;
                    case Button button:
                        yield return $"<{(string.IsNullOrEmpty(button.Text) ? File(button.ImageSource) ?? Name(button, "button") : button.Text)}>{(button.IsEnabled ? "" : " (disabled)")}";
                        break;
                    case ImageButton imageButton:
                        yield return $"<{File(imageButton.Source) ?? Name(imageButton, "button")}>";
                        break;
                    case Image image when image.GestureRecognizers.Any():
                        yield return $"<{File(image.Source)}>";
                        break;
                    case Switch toggle:
                        yield return $"[{(toggle.IsToggled ? "x" : " ")}] {Name(toggle, "switch")}";
                        break;
                    case Picker picker:
                        yield return $"[{Name(picker, "picker")}: {picker.SelectedItem}]";
                        break;
                    case WebView web:
                        yield return $"(web: {(web.Source is UrlWebViewSource url ? url.Url : "page")})";
                        break;
                    case Map map:
                        yield return $"(map: centre {map.VisibleRegion?.Center.Latitude}, {map.VisibleRegion?.Center.Longitude}; pins: {string.Join("; ", map.Pins.Select(p => $"'{p.Label}' at {p.Position.Latitude}, {p.Position.Longitude}"))})";
                        break;
                    case ViewCell cell:
                        yield return "- " + string.Join(" | ", Lines(cell.View));
                        break;
                }
            }
        }

        static string Text(Label label) => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        static string File(ImageSource source) => (source as FileImageSource)?.File;

        /// <summary>
        /// The visible elements under root in order; a list gives its rows as cells, each followed
        /// by what it shows, then its footer.
        /// </summary>
        static IEnumerable<Element> Elements(Element root)
        {
            if (root is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return root;
            var children = root is ListView list
                ? list.TemplatedItems.Cast<Element>().Append(list.Footer as Element).Where(e => e != null)
                : root is ViewCell cell ? new[] { cell.View } : ((IElementController)root).LogicalChildren;
            foreach (var child in children.ToList())
                foreach (var e in Elements(child))
                    yield return e;
        }

        /// <summary>
        /// The x:Name of each named element: the generated fields of pages and controls.
        /// </summary>
        static Dictionary<Element, string> Names(Element root)
        {
            var names = new Dictionary<Element, string>();
            foreach (var owner in Elements(root))
                for (var type = owner.GetType(); type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(owner) is Element named)
                            names.TryAdd(named, field.Name);
            return names;
        }

        /// <summary>
        /// The element of type T on the screen (the popup while one shows) with that name,
        /// placeholder, text or label before it; an exact match first, else one that contains it.
        /// </summary>
        T Find<T>(string key) where T : Element => (T)FindAll(key, e => e is T).FirstOrDefault() ?? throw new ActionException($"no {typeof(T).Name} '{key}' on the screen");

        /// <summary>
        /// "NAME VALUE" where NAME may hold spaces: the longest NAME that an element of type T has.
        /// </summary>
        (T, string) Split<T>(string rest) where T : Element
        {
            var cut = Enumerable.Range(0, rest.Length).Where(i => rest[i] == ' ').Reverse()
                .FirstOrDefault(i => FindAll(rest[..i], e => e is T, exact: true).Any(), rest.IndexOf(' '));
            return cut < 0 ? (Find<T>(rest), "") : (Find<T>(rest[..cut]), rest[(cut + 1)..]);
        }

        /// <summary>
        /// Types the text into the entry a key at a time, as a keyboard does, after clearing it.
        /// </summary>
        void Type(string rest)
        {
            var (entry, text) = Split<Entry>(rest);
            entry.Text = "";
            foreach (var key in text)
                entry.Text = (entry.Text ?? "") + key;
        }

        IEnumerable<Element> FindAll(string key, Func<Element, bool> kind, bool exact = false)
        {
            var root = (Element)TopPopup ?? CurrentPage();
            var names = Names(root);
            var keyed = new List<(Element e, string[] keys)>();
            string label = null;
            foreach (var e in Elements(root))
            {
                if (e is Label l)
                    label = Text(l);
                if (kind(e))
                    keyed.Add((e, new[] { names.GetValueOrDefault(e), (e as Entry)?.Placeholder, (e as Button)?.Text, (e as Label) is Label lb ? Text(lb) : null,
                        File((e as Image)?.Source ?? (e as ImageButton)?.Source ?? (e as Button)?.ImageSource), e is ViewCell cell ? string.Join(" | ", Lines(cell.View)) : null, label }));
            }
            return keyed.Where(k => k.keys.Contains(key, StringComparer.OrdinalIgnoreCase)).Concat(exact ? [] : keyed.Where(k => k.keys.Any(x => x?.Contains(key, StringComparison.OrdinalIgnoreCase) == true))).Select(k => k.e);
        }

        void Tap(string key)
        {
            if (Platform.PendingAlert is AlertArguments alert && (key == alert.Accept || key == alert.Cancel))
            {
                Platform.PendingAlert = null;
                alert.SetResult(key == alert.Accept);
                return;
            }
            var target = FindAll(key, e => e is Button || e is ImageButton || e is ViewCell || e is Label || (e is View v && v.GestureRecognizers.Any())).FirstOrDefault()
                ?? throw new ActionException($"nothing to tap called '{key}'");
            switch (target)
            {
                case Button button when !button.IsEnabled:
                    throw new ActionException($"'{key}' is disabled");
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendClicked();
                    return;
                case ViewCell cell:
                    var list = (ListView)cell.Parent;
                    list.NotifyRowTapped(list.TemplatedItems.IndexOf(cell), cell);
                    return;
            }
            for (Element e = target; e != null; e = e.Parent)
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
                else if (e.Parent is ViewCell cell && cell.Parent is ListView list)
                {
                    list.NotifyRowTapped(list.TemplatedItems.IndexOf(cell), cell);
                    return;
                }
            throw new ActionException($"'{key}' takes no tap");
        }

        /// <summary>
        /// On Android the back button first goes to the page's OnBackButtonPressed, which can keep
        /// the page open; here Back closes the top popup, the open menu, a modal or a pushed page
        /// directly, and that method is not called.
        /// </summary>
        async Task Back()
        {
            if (TopPopup != null)
                await PopupNavigation.Instance.RemovePageAsync(TopPopup);
            else if (Application.Current.MainPage is MasterDetailPage { IsPresented: true } menu)
                menu.IsPresented = false;
            else if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                await Application.Current.MainPage.Navigation.PopModalAsync();
            else if (CurrentPage().Navigation.NavigationStack.Count > 1)
                await CurrentPage().Navigation.PopAsync();
        }

        /// <summary>
        /// No page is loaded: after Navigating, unless it was cancelled, Navigated always reports
        /// Success, where a device's renderer reports how the load went.
        /// </summary>
        void Web(string url)
        {
            var web = Find<WebView>("");
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (!navigating.Cancel)
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, navigating.Source, url, WebNavigationResult.Success));
        }

        void Scan(string number, string expiry)
        {
            if (!_scanning)
                throw new ActionException("the camera is not open");
            _scanning = false;
            var date = DateTime.ParseExact(expiry, "MM/yy", CultureInfo.InvariantCulture);
            CardScanner.Card = new CreditCardModel { CardNumber = number, ExpireyMonth = date.Month, ExpireyYear = date.Year };
            MessagingCenter.Send(CardScanner.Card, "Card Scanned");
        }
    }
}

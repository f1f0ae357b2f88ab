// Part of the phone stand-in: the headless Xamarin.Forms platform (what Forms.Init and the
// renderers do on a device), with one message loop as the main thread.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QuariTor.Phone
{
    /// <summary>
    /// The main thread: a message loop that is also the SynchronizationContext, so await resumes on
    /// it. It counts the async void methods still running, so the phone knows when the app is idle.
    /// </summary>
    public sealed class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback d, object s)> _q = new();
        int _ops;
        public Thread Thread { get; private set; }
        public Func<bool> WaitsForUser { get; set; } = () => false;

        public override void OperationStarted() => Interlocked.Increment(ref _ops);
        public override void OperationCompleted() => Interlocked.Decrement(ref _ops);
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Waits until no async void method runs (or the app waits for the user) and nothing is
        /// queued; false when that takes longer than the timeout.
        /// </summary>
        public async Task<bool> Idle(int timeoutMs = 20000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            for (var quiet = 0; quiet < 3; quiet = (Volatile.Read(ref _ops) == 0 || WaitsForUser()) && _q.Count == 0 ? quiet + 1 : 0)
            {
                if (DateTime.UtcNow > end) return false;
                await Task.Delay(5);
            }
            return true;
        }

        public override void Post(SendOrPostCallback d, object s) { try { _q.Add((d, s)); } catch (InvalidOperationException) { } }

        public override void Send(SendOrPostCallback d, object s)
        {
            if (Thread.CurrentThread == Thread) { d(s); return; }
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(s); } finally { done.Set(); } }, null);
            done.Wait();
        }

        /// <summary>
        /// Pumps until main's Task ends; an exception of an async void handler ends it too.
        /// </summary>
        public void Run(Func<Task> main)
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            Task t = null;
            Post(_ => { t = main(); t.ContinueWith(_ => _q.CompleteAdding(), TaskScheduler.Default); }, null);
            foreach (var (d, s) in _q.GetConsumingEnumerable()) d(s);
            t.GetAwaiter().GetResult();
        }
    }

    public sealed class HeadlessPlatform : IPlatformServices
    {
        readonly UiLoop _loop;
        readonly HashSet<Timer> _timers = new();
        static HeadlessPlatform s_last;

        public HeadlessPlatform(UiLoop loop) => _loop = loop;

        public Action<Uri> OnOpenUri { get; set; } = _ => { };
        public AlertArguments PendingAlert { get; set; }
        public string RuntimePlatform { get; set; } = Device.Android;
        public bool IsInvokeRequired => Thread.CurrentThread != _loop.Thread;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer t = null;
            t = new Timer(_ => _loop.Post(_ => { if (callback()) t.Change(interval, Timeout.InfiniteTimeSpan); else { lock (_timers) _timers.Remove(t); t.Dispose(); } }, null));
            lock (_timers) _timers.Add(t);
            t.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new NoTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => GetHash(input);
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 22, NamedSize.Title => 24, NamedSize.Header => 32, _ => 14 };
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken ct) => new HttpClient().GetStreamAsync(uri, ct);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage headless");
        public void OpenUriAction(Uri uri) => OnOpenUri(uri);
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double w, double h) => new SizeRequest(new Size(100, 40));

        sealed class NoTicker : Ticker { public override bool SystemEnabled => false; protected override void EnableTimer() { } protected override void DisableTimer() { } }
        sealed class SystemResources : ISystemResourcesProvider { public IResourceDictionary GetSystemResources() => new ResourceDictionary(); }
        sealed class Props : IDeserializer
        {
            static IDictionary<string, object> s_saved = new Dictionary<string, object>();
            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(s_saved));
            public Task SerializePropertiesAsync(IDictionary<string, object> p) { s_saved = new Dictionary<string, object>(p); return Task.CompletedTask; }
        }
        sealed class Info : DeviceInfo { public override Size PixelScreenSize => new(1080, 1920); public override Size ScaledScreenSize => new(360, 640); public override double ScalingFactor => 3; }

        /// <summary>
        /// Replaces Forms.Init; called again for each start of the app in one process.
        /// </summary>
        public static HeadlessPlatform Install(UiLoop loop)
        {
            if (s_last != null)
                MessagingCenter.Unsubscribe<Page, AlertArguments>(s_last, Page.AlertSignalName);
            var p = s_last = new HeadlessPlatform(loop);
            loop.WaitsForUser = () => p.PendingAlert != null;
            Device.PlatformServices = p;
            Device.Info = new Info();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, Props>();
            MessagingCenter.Subscribe<Page, AlertArguments>(p, Page.AlertSignalName, (_, a) => p.PendingAlert = a);
            return p;
        }

        /// <summary>
        /// Renderers would set IsPlatformEnabled; without it alerts are queued forever and layout
        /// leaves sizes unset.
        /// </summary>
        public static void Attach(Application app)
        {
            void Enable(Element e) { foreach (var v in new[] { e }.Concat(e.Descendants()).OfType<VisualElement>()) v.IsPlatformEnabled = true; }
            Enable(app);
            app.DescendantAdded += (_, a) => Enable(a.Element);
            app.ModalPushing += (_, a) => Enable(a.Modal);
        }
    }
}

// Stand-in for the phone's Xamarin.Forms platform: the services a platform head gives
// Xamarin.Forms (one UI thread, timers, an animation ticker, screen metrics, named sizes,
// system resources) and the platform's own navigation, which holds the modal pages.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IxvoVel.Phone
{
    /// <summary>
    /// The UI thread: every posted action runs on one thread, in order, with this as its
    /// synchronization context, so awaits in the app come back to it.
    /// </summary>
    public class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int pending;
        int operations;

        public event Action AfterEach;
        public event Action<Exception> Failed;
        public DateTime LastRun { get; private set; } = DateTime.UtcNow;
        /// <summary>
        /// No action waits in the queue and no async void method of the app (an event handler
        /// such as OnAppearing) is still running: those tell their start and end to this context.
        /// </summary>
        public bool Idle => pending == 0 && operations == 0;
        public bool IsCurrent => Thread.CurrentThread == thread;

        public UiThread()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                        AfterEach?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Failed?.Invoke(e);
                    }
                    LastRun = DateTime.UtcNow;
                    Interlocked.Decrement(ref pending);
                }
            }) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            queue.Add(() => d(state));
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            var done = new TaskCompletionSource<T>();
            Post(_ =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            return done.Task.GetAwaiter().GetResult();
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly UiThread ui;
        readonly List<Timer> timers = new List<Timer>();

        public PlatformServices(UiThread ui, string runtimePlatform)
        {
            this.ui = ui;
            RuntimePlatform = runtimePlatform;
        }

        public string RuntimePlatform { get; }
        public bool IsInvokeRequired => !ui.IsCurrent;
        /// <summary>
        /// The theme is fixed at Light here, whereas a real phone reports the device's light or
        /// dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker(ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        /// <summary>
        /// Named sizes are fixed numbers here whatever the element type, whereas a platform head
        /// works them out for the device and the kind of element.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        /// <summary>
        /// Every named color is Color.Default here, whereas a platform head looks the name up among
        /// the platform's own colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new System.Net.Http.HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri));
        }

        /// <summary>
        /// Storage is a folder under this machine's temporary path, kept from one run to the next,
        /// rather than the app's own store on the device.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore(Path.Combine(Path.GetTempPath(), "ixvovel-phone"));

        /// <summary>
        /// The link is only written to the console here; a phone opens it in its browser or a
        /// matching app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("open: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ui.Post(__ =>
            {
                if (!callback())
                    lock (timers) { timer.Dispose(); timers.Remove(timer); }
            }, null), null, interval, interval);
            lock (timers) timers.Add(timer);
        }

        public void QuitApplication() { }

        /// <summary>
        /// Every view measures 40 by 20 here whatever the constraints, whereas a platform head
        /// measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(40, 20));
    }

    /// <summary>
    /// The app's own storage (Xamarin.Forms keeps its image cache there): a folder of this machine.
    /// </summary>
    class AppStore : IIsolatedStorageFile
    {
        readonly string root;

        public AppStore(string root) { this.root = root; }

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>
    /// Drives Xamarin.Forms animations with a frame every 16 ms on the UI thread.
    /// </summary>
    class PhoneTicker : Ticker
    {
        readonly UiThread ui;
        Timer timer;

        public PhoneTicker(UiThread ui) { this.ui = ui; }

        public static bool Running { get; private set; }

        protected override void EnableTimer()
        {
            Running = true;
            timer = new Timer(_ => ui.Post(__ => SendSignals(), null), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            Running = false;
            timer?.Dispose();
            timer = null;
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The screen is fixed at 1080 by 1920 pixels at scale 3, whereas a real phone reports its
        /// own display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// System styles come back as an empty dictionary here, whereas a platform head fills it
        /// with its system text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The platform's navigation, as Application.NavigationProxy forwards to it: it holds the
    /// modal pages, which a new MainPage clears, and like a phone's platform it does no
    /// navigation stack of its own.
    /// </summary>
    class PlatformNavigation : INavigation
    {
        readonly List<Page> modals = new List<Page>();

        public IReadOnlyList<Page> ModalStack => modals;
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public void Clear() => modals.Clear();

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

        public Task PushModalAsync(Page modal, bool animated)
        {
            modals.Add(modal);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            return Task.FromResult(page);
        }

        static Exception NoStack() => new InvalidOperationException("PushAsync is not supported globally on a phone, please use a NavigationPage.");
        public void InsertPageBefore(Page page, Page before) => throw NoStack();
        public Task<Page> PopAsync() => throw NoStack();
        public Task<Page> PopAsync(bool animated) => throw NoStack();
        public Task PopToRootAsync() => throw NoStack();
        public Task PopToRootAsync(bool animated) => throw NoStack();
        public Task PushAsync(Page page) => throw NoStack();
        public Task PushAsync(Page page, bool animated) => throw NoStack();
        public void RemovePage(Page page) => throw NoStack();
    }
}

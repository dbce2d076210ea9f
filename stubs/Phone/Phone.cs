// Stand-in for the phone that hosts the app: it sets up the platform, starts the real App,
// does what a platform head and its renderers do (registers the DependencyService
// implementations, shows the page on top, sends Appearing and Disappearing, delivers alerts)
// and carries out the user's commands. It adds no app logic of its own.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Text;
using System.Threading;
using IxvoVel.Helpers;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IxvoVel.Phone
{
    public class Phone : IDisposable
    {
        static int httpRequests;
        static readonly ActivityListener http = new ActivityListener
        {
            ShouldListenTo = source => source.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> options) => ActivitySamplingResult.AllData,
            ActivityStarted = activity => Interlocked.Increment(ref httpRequests),
            ActivityStopped = activity => Interlocked.Decrement(ref httpRequests)
        };

        static readonly DelayWatch delays = new DelayWatch();

        static Phone()
        {
            ActivitySource.AddActivityListener(http);
        }

        readonly UiThread ui = new UiThread();
        readonly PlatformNavigation navigation = new PlatformNavigation();
        readonly StringBuilder output = new StringBuilder();
        List<Page> shown = new List<Page>();
        volatile bool busy;

        public Phone(string platform = Device.Android)
        {
            delays.Ui = ui;
            Audio.Report = Log;
            ui.Failed += e => Log("error: " + e);
            ui.AfterEach += Refresh;
            ui.Invoke(() =>
            {
                Device.PlatformServices = new PlatformServices(ui, platform);
                Device.Info = new PhoneDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.Register<IAudio, Audio>();
                DependencyService.Register<IIPAddressManager, IPAddressManager>();
                DependencyService.Register<IInfoService, InfoService>();
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
                StartApp();
                return 0;
            });
            Settle();
        }

        /// <summary>
        /// Carries out one command and returns what happened on the way (alerts, sounds,
        /// errors) followed by the screen.
        /// </summary>
        public string Run(string command)
        {
            var refusal = ui.Invoke(() => Execute(command.Trim()));
            if (refusal != null)
                Log(refusal);
            Settle();
            return TakeOutput() + Screen();
        }

        public string Screen() => ui.Invoke(() => IxvoVel.Phone.Screen.Of(Top()).Text);

        public void Dispose()
        {
            ui.Invoke(() => { MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName); return 0; });
        }

        string Execute(string command)
        {
            var parts = command.Split(new[] { ' ' }, 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            var screen = IxvoVel.Phone.Screen.Of(Top());
            switch (parts[0])
            {
                case "tap": return screen.Tap(rest);
                case "type": return screen.Type(rest);
                case "pick": return screen.Pick(rest);
                case "switch": return screen.Toggle(rest);
                case "back": return Back();
                case "menu":
                    var flyout = Chain().OfType<FlyoutPage>().LastOrDefault();
                    if (flyout == null)
                        return "no menu on this page";
                    flyout.IsPresented = true;
                    return null;
                case "offline": CrossConnectivity.Current.IsConnected = false; return null;
                case "online": CrossConnectivity.Current.IsConnected = true; return null;
                case "sleep": Application.Current.SendSleep(); return null;
                case "resume": Application.Current.SendResume(); return null;
                case "restart": StartApp(); return null;
                case "": return null;
                default: return "unknown command: " + command;
            }
        }

        /// <summary>
        /// A new App on the stored settings, as when the phone starts it.
        /// </summary>
        void StartApp()
        {
            navigation.Clear();
            shown = new List<Page>();
            var app = new App();
            app.NavigationProxy.Inner = navigation;
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    navigation.Clear();
            };
            app.SendStart();
        }

        /// <summary>
        /// The back button: an open side menu closes, as the phone's drawer does; else the page
        /// on top handles it (a navigation page pops); a modal page that does not is closed.
        /// </summary>
        string Back()
        {
            var flyout = Chain().OfType<FlyoutPage>().LastOrDefault();
            if (flyout != null && flyout.IsPresented)
            {
                flyout.IsPresented = false;
                return null;
            }
            var modal = navigation.ModalStack.LastOrDefault();
            if ((modal ?? Application.Current.MainPage).SendBackButtonPressed())
                return null;
            if (modal == null)
                return "back: nothing to go back to";
            Application.Current.NavigationProxy.PopModalAsync();
            return null;
        }

        Page Top() => navigation.ModalStack.LastOrDefault() ?? Application.Current?.MainPage;

        /// <summary>
        /// The pages on screen: the page on top and the pages it shows.
        /// </summary>
        List<Page> Chain()
        {
            var chain = new List<Page>();
            void Add(Page page)
            {
                if (page == null)
                    return;
                chain.Add(page);
                if (page is NavigationPage nav)
                    Add(nav.CurrentPage);
                else if (page is FlyoutPage flyout)
                {
                    Add(flyout.Flyout);
                    Add(flyout.Detail);
                }
            }
            Add(Top());
            return chain;
        }

        /// <summary>
        /// After each piece of UI work, as a renderer would: pages that came on screen are
        /// platform-enabled and get Appearing, pages that left get Disappearing.
        /// </summary>
        void Refresh()
        {
            for (int i = 0; i < 10; i++)
            {
                var chain = Chain();
                foreach (var page in chain)
                    page.IsPlatformEnabled = true;
                var gone = shown.Where(p => !chain.Contains(p)).Reverse().ToList();
                var come = chain.Where(p => !shown.Contains(p)).ToList();
                shown = chain;
                if (!gone.Any() && !come.Any())
                    break;
                foreach (var page in gone)
                    page.SendDisappearing();
                foreach (var page in come)
                    page.SendAppearing();
            }
            busy = IxvoVel.Phone.Screen.Of(Top()).Busy;
        }

        /// <summary>
        /// An alert is shown and answered with its first button.
        /// </summary>
        void OnAlert(Page page, AlertArguments alert)
        {
            var buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToList();
            Log("alert: " + alert.Title + ": " + alert.Message + " [" + string.Join("] [", buttons) + "]");
            alert.SetResult(alert.Accept != null);
        }

        /// <summary>
        /// Waits until the app settles: no running activity indicator or event handler, no request,
        /// no wait of the app's and no animation running, and no UI work for a moment; at most
        /// 20 seconds.
        /// </summary>
        void Settle()
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (DateTime.UtcNow < until)
            {
                Thread.Sleep(50);
                if (ui.Idle && httpRequests == 0 && delays.Pending == 0 && !PhoneTicker.Running && !busy && DateTime.UtcNow - ui.LastRun > TimeSpan.FromMilliseconds(150))
                    return;
            }
            Log("(still busy)");
        }

        void Log(string line)
        {
            lock (output)
                output.AppendLine(line);
        }

        string TakeOutput()
        {
            lock (output)
            {
                var text = output.ToString();
                output.Clear();
                return text;
            }
        }
    }

    /// <summary>
    /// Counts the app's pending Task.Delay waits (those begun on the UI thread), from the
    /// runtime's task events.
    /// </summary>
    class DelayWatch : EventListener
    {
        readonly HashSet<int> pending = new HashSet<int>();

        public UiThread Ui { get; set; }

        public int Pending
        {
            get { lock (pending) return pending.Count; }
        }

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Threading.Tasks.TplEventSource")
                EnableEvents(source, EventLevel.Informational, (EventKeywords)8);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            lock (pending)
            {
                if (e.EventName == "TraceOperationBegin" && (string)e.Payload[1] == "Task.Delay" && Ui != null && Ui.IsCurrent)
                    pending.Add((int)e.Payload[0]);
                else if (e.EventName == "TraceOperationEnd")
                    pending.Remove((int)e.Payload[0]);
            }
        }
    }
}

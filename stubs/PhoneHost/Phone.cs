// Part of the stand-in for the phone (see Program.cs): the platform and the device.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PrisaTec.PhoneHost
{
    /// <summary>
    /// The phone's part of the stand-in: Xamarin.Forms' platform services on a main thread of its
    /// own, the app started on it, alerts answered with their cancel button, Appearing and
    /// Disappearing sent whenever the page on screen changes, and what web views, the dialer and
    /// the picker dialog do written to the output.
    /// </summary>
    public sealed class Phone : SynchronizationContext, IPlatformServices, IDisposable
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread mainThread;
        private readonly TextWriter output;
        private readonly ConditionalWeakTable<Element, object> hooked = new ConditionalWeakTable<Element, object>();
        private int pending;
        private int operations;

        private Phone(TextWriter output)
        {
            this.output = output;
            mainThread = new Thread(RunLoop) { Name = "main", IsBackground = true };
            mainThread.Start();
        }

        public Application App { get; private set; }

        /// <summary>
        /// The page on screen: the top modal page, else the main page's shown page.
        /// </summary>
        public Page ShownPage { get; private set; }

        /// <summary>
        /// Starts the app as the phone does, and waits until its first page is shown.
        /// </summary>
        public static Phone Start(Func<Application> createApp, TextWriter output)
        {
            DeviceTrust.Install();
            var phone = new Phone(output);
            phone.Invoke(() =>
            {
                Device.PlatformServices = phone;
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                // Its resource loader reads the XAML-only resource dictionaries.
                Assembly.Load("Xamarin.Forms.Xaml");
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (page, alert) =>
                {
                    phone.Write("alert: " + alert.Title + " | " + alert.Message + " | "
                        + string.Join(", ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)));
                    // Every alert is answered at once with false, the cancel choice, where a phone
                    // shows a dialog and waits for a tap.
                    alert.SetResult(false);
                });
                phone.App = createApp();
                phone.App.DescendantAdded += (sender, e) => phone.Hook(e.Element);
                phone.App.SendStart();
            });
            phone.Settle();
            return phone;
        }

        public void Write(string line)
        {
            lock (output)
            {
                output.WriteLine(line);
                output.Flush();
            }
        }

        /// <summary>
        /// Runs an action on the main thread and waits for it.
        /// </summary>
        public T Invoke<T>(Func<T> action)
        {
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(state =>
                {
                    try
                    {
                        result = action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                }, null);
                done.Wait();
            }
            if (error != null)
            {
                throw new InvalidOperationException(error.Message, error);
            }
            return result;
        }

        public void Invoke(Action action)
        {
            Invoke(() => { action(); return true; });
        }

        /// <summary>
        /// Waits until what was set going has settled: the main-thread queue empty and no async
        /// work of the app's under way, then shows a newly current page, until that too settles.
        /// </summary>
        public void Settle()
        {
            for (int round = 0; round < 50; round++)
            {
                var deadline = DateTime.UtcNow.AddSeconds(60);
                int quiet = 0;
                while (quiet < 3 && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(10);
                    quiet = Volatile.Read(ref pending) == 0 && Volatile.Read(ref operations) == 0 ? quiet + 1 : 0;
                }
                if (!Invoke(UpdateShownPage))
                {
                    return;
                }
            }
        }

        private bool UpdateShownPage()
        {
            Page page = App.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            while (page is MasterDetailPage || page is NavigationPage)
            {
                page = page is MasterDetailPage masterDetail ? masterDetail.Detail : ((NavigationPage)page).CurrentPage;
            }
            if (page == ShownPage)
            {
                return false;
            }
            ShownPage?.SendDisappearing();
            ShownPage = page;
            if (page != null)
            {
                for (Element element = page; element != null; element = element.Parent)
                {
                    if (element is VisualElement visual)
                    {
                        // Renderers set this when they attach to an element; none run here, so the
                        // shown page, its parents and the master get it set instead.
                        visual.IsPlatformEnabled = true;
                    }
                }
                Hook(page);
                if (App.MainPage is MasterDetailPage main)
                {
                    main.Master.IsPlatformEnabled = true;
                    Hook(main.Master);
                }
                Write("page: " + page.GetType().Name + " \"" + page.Title + "\"");
                page.SendAppearing();
            }
            return true;
        }

        /// <summary>
        /// What the renderers do for the element and the ones under it: web views report their
        /// scripts and reloads, and a picker's focus opens and closes its dialog.
        /// </summary>
        private void Hook(Element element)
        {
            foreach (Element item in new[] { element }.Concat(((IElementController)element).Descendants()))
            {
                if (hooked.TryGetValue(item, out _))
                {
                    continue;
                }
                hooked.Add(item, null);
                if (item is WebView webView)
                {
                    webView.EvalRequested += (sender, e) => Write("script: " + e.Script.Trim().Replace("\n", " "));
                    webView.ReloadRequested += (sender, e) => Write("reload: " + (webView.Source as UrlWebViewSource)?.Url);
                }
                if (item is VisualElement visual)
                {
                    visual.FocusChangeRequested += (sender, e) =>
                    {
                        ((IElementController)visual).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
                        // Every focus request is granted at once and IsFocused is set here, where
                        // a renderer would first move the native focus.
                        e.Result = true;
                    };
                }
            }
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            queue.CompleteAdding();
        }

        #region The main thread

        public override void Post(SendOrPostCallback callback, object state)
        {
            Interlocked.Increment(ref pending);
            queue.Add(() => callback(state));
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (Thread.CurrentThread == mainThread)
            {
                callback(state);
            }
            else
            {
                Invoke(() => callback(state));
            }
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        private void RunLoop()
        {
            SetSynchronizationContext(this);
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // On a phone an exception that nothing catches ends the app.
                    Write("crash: " + e.GetType().Name + ": " + e.Message);
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        #endregion

        #region IPlatformServices

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

        /// <summary>
        /// Always Light, where Android follows the system's dark or light setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Android is reported although no Android code runs, so the app takes its Android
        /// branches.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            Post(state => action(), null);
        }

        /// <summary>
        /// Nothing is drawn, so nothing is animated.
        /// </summary>
        public Ticker CreateTicker()
        {
            return new StillTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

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

        public Color GetNamedColor(string name)
        {
            // Every name gives Color.Default, where Android maps known system colour names.
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return new HttpClient().GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            // Throws on every call, where Android gives the app its isolated storage.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The phone opens the address with the app that handles it, such as the dialer.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Write("opened: " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(state => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
            Write("quit");
        }

        /// <summary>
        /// Nothing is drawn, so nothing takes room.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(0, 0));
        }

        #endregion

        private class StillTicker : Ticker
        {
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }

        private class PhoneInfo : DeviceInfo
        {
            public PhoneInfo()
            {
                CurrentOrientation = DeviceOrientation.Portrait;
            }

            /// <summary>
            /// A fixed portrait screen whose scaled size is the pixel size over ScalingFactor: 1080
            /// / 3 = 360 and 1920 / 3 = 640; the orientation never changes.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // Empty, where Android's holds the Device.Styles entries, so those style keys find
                // nothing here.
                return new ResourceDictionary();
            }
        }
    }
}

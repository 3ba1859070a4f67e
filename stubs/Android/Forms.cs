// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init installs headless platform services on this machine,
// and the activity shows the application on the headless screen (Android.Host.Screen).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Host;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessResources>();
        }

        /// <summary>
        /// Screen sizes and scale are fixed here, whereas Xamarin.Forms reads them from the
        /// device's display.
        /// </summary>
        private class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        private class HeadlessResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            Screen.Show(application);
        }
    }
}

namespace Android.Host
{
    /// <summary>
    /// The app's single main thread: a queue of work with its own SynchronizationContext.
    /// </summary>
    public static class MainThread
    {
        private static readonly BlockingCollection<Action> __queue = new BlockingCollection<Action>();
        private static readonly Thread __thread;

        internal static event Action AfterWork;

        static MainThread()
        {
            __thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            __thread.Start();
        }

        public static bool IsCurrent => Thread.CurrentThread == __thread;

        public static void Post(Action action) => __queue.Add(action);

        /// <summary>
        /// Runs the function on the main thread and waits for it.
        /// </summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try { done.SetResult(function()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            foreach (var action in __queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    AfterWork?.Invoke();
                }
                catch (Exception ex)
                {
                    Screen.Print("error: " + ex);
                }
            }
        }

        private class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    internal class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !MainThread.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This is always light here, whereas Xamarin.Forms on Android follows the system's night
        /// mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>
        /// Every named size gives 14 here, whereas Xamarin.Forms gives each named size its own
        /// value.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => await new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Isolated storage is unsupported here, whereas Xamarin.Forms on Android returns a store
        /// for the app.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Screen.Print("open: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThread.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Every native view measures 100 by 20 here, whereas Xamarin.Forms asks the view's
        /// renderer to measure it.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        /// <summary>
        /// The ticker never runs, so Xamarin.Forms animations get no frames here, whereas on
        /// Android a platform timer drives them.
        /// </summary>
        private class HeadlessTicker : Ticker
        {
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }
}

// Stand-in for the Android host (Mono.Android): only the members the Droid code calls, doing their work on this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.OS;

namespace Android.App
{
    public static class Application
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Android's own start of an activity.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            // Application.Context becomes the activity being created here, whereas in
            // Xamarin.Android it is the app's application context, not an activity.
            Application.Context = this;
            OnCreate(savedInstanceState);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1
    }

    public enum StartCommandFlags
    {
        None = 0
    }

    public abstract class Service : Context
    {
        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }

        public abstract IBinder OnBind(Intent intent);
    }

    public class ActivityManager
    {
        public IList<RunningServiceInfo> GetRunningServices(int maxNum)
        {
            return Services.Running.Keys.Take(maxNum)
                .Select(type => new RunningServiceInfo { Service = new ComponentName("syveno.clientapp", type.FullName) }).ToList();
        }

        public class RunningServiceInfo
        {
            public ComponentName Service { get; set; }
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";
        public const string ActivityService = "activity";

        public Context ApplicationContext => App.Application.Context;

        public Res.AssetManager Assets { get; } = new Res.AssetManager();

        public object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Net.ConnectivityManager();
                case ActivityService: return new App.ActivityManager();
                default: return null;
            }
        }

        public ComponentName StartService(Intent service)
        {
            return Services.Start(service);
        }

        public bool StopService(Intent service)
        {
            return Services.Stop(service);
        }
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
            // The given context is ignored and the package name is fixed here, whereas Android
            // takes the package from that context.
            Component = new ComponentName("syveno.clientapp", type.FullName);
            ServiceType = type;
        }

        internal Type ServiceType { get; }

        public ComponentName Component { get; }

        public string Action { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }
    }

    public class ComponentName
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
    }
}

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class NetworkInfo
    {
        public ConnectivityType Type { get; set; }
        public bool IsConnected { get; set; }
    }

    /// <summary>
    /// Reports the phone's network, which the screen's "network" command switches.
    /// </summary>
    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo => Network.Active;
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public interface IBinder
    {
    }
}

namespace Android.Graphics
{
    public class Typeface
    {
        public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path)
        {
            // The path is ignored and no font file is read here, whereas Android loads the font
            // from the app's assets.
            return new Typeface();
        }
    }
}

namespace Android.Widget
{
    public class TextView
    {
        public string Text { get; set; } = string.Empty;
        public Graphics.Typeface Typeface { get; set; }
    }

    public enum ToastLength
    {
        Short,
        Long
    }

    /// <summary>
    /// A toast prints as a line of the screen.
    /// </summary>
    public class Toast
    {
        private readonly string __text;

        private Toast(string text)
        {
            __text = text;
        }

        /// <summary>
        /// Context and duration are ignored, and Show prints a line, whereas Android draws the
        /// toast on screen for the chosen time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Screen.Print("toast: " + __text);
        }
    }
}

namespace Android.Host
{
    /// <summary>
    /// The started services, created and stopped as Android does.
    /// </summary>
    internal static class Services
    {
        internal static readonly Dictionary<Type, App.Service> Running = new Dictionary<Type, App.Service>();

        internal static ComponentName Start(Intent intent)
        {
            if (!Running.TryGetValue(intent.ServiceType, out var service))
            {
                // The service is created and started at once on the caller's thread here, whereas
                // Android does this later on the app's main thread.
                service = (App.Service)Activator.CreateInstance(intent.ServiceType);
                Running[intent.ServiceType] = service;
                service.OnCreate();
            }
            // The start id is the count of running services, so repeated starts of one service
            // repeat it, whereas Android gives each start request its own id.
            service.OnStartCommand(intent, App.StartCommandFlags.None, Running.Count);
            return intent.Component;
        }

        internal static bool Stop(Intent intent)
        {
            if (!Running.Remove(intent.ServiceType, out var service))
            {
                return false;
            }
            service.OnDestroy();
            return true;
        }
    }

    /// <summary>
    /// The phone's network: Wi-Fi unless the "network" command says otherwise.
    /// </summary>
    public static class Network
    {
        internal static Net.NetworkInfo Active { get; private set; } = new Net.NetworkInfo { Type = Net.ConnectivityType.Wifi, IsConnected = true };

        public static void Set(string kind)
        {
            switch (kind)
            {
                case "wifi": Active = new Net.NetworkInfo { Type = Net.ConnectivityType.Wifi, IsConnected = true }; break;
                case "mobile": Active = new Net.NetworkInfo { Type = Net.ConnectivityType.Mobile, IsConnected = true }; break;
                case "none": Active = null; break;
                default: throw new ArgumentException("network wifi|mobile|none");
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Host;
using SyveNo.ClientApp;
using SyveNo.ClientApp.Communication.Mqtt;
using Torbelix.Automation.Pcl.Common.Models;
using Xamarin.Forms;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyveNo.Tests
{
    /// <summary>
    /// The app as MainActivity starts it on the Android host stand-in, against the lock stand-in, with a
    /// database of the tests' own.
    /// </summary>
    public static class Harness
    {
        public const string LockId = "LOCK-T1";
        public const string Serial = "SN-T1";

        static Harness()
        {
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("syveno").FullName);
            Environment.SetEnvironmentVariable("SSDP_SEARCH_ADDRESS", "127.0.0.1:1900");
            Screen.Output = TextWriter.Null;
            RestartLock();
        }

        public static StarLock.Lock Lock { get; private set; }

        /// <summary>
        /// Printed lines before this one are passed over.
        /// </summary>
        private static int __seen;

        /// <summary>
        /// Commands the lock got before this one are passed over.
        /// </summary>
        private static int __lockSeen;

        public static void RestartLock()
        {
            Lock?.StopAsync().Wait();
            Lock = new StarLock.Lock(LockId, Serial, false);
            Lock.StartAsync().Wait();
            __lockSeen = 0;
        }

        /// <summary>
        /// Starts the app afresh: Wi-Fi, no connection, no alert service, default PIN, no alerts, and the lock
        /// stored or not.
        /// </summary>
        public static void Start(bool storedLock)
        {
            Screen.Launch();
            Lock.Info.PointInfos.ForEach(p => p.State = false);
            Network.Set("wifi");
            CommFactory.Stop().Wait();
            if (App.IsAlertServiceRunning)
                MainThread.Invoke(() => { DependencyService.Get<IAlertServiceManager>().StopAlertService(); return 0; });
            App.Database.CleanDevices();
            App.Database.ClearAllAlerts();
            App.Database.UpdatePIN("1234");
            if (storedLock)
                App.Database.SaveDevice(Lock.Info);
            Screen.Launch();
            __seen = Screen.Transcript.Count;
            __lockSeen = Lock.Commands.Count;
            Until(storedLock ? "(Connect over WiFi)" : "(Search)");
        }

        /// <summary>
        /// Waits until the screen shows the text, and gives the screen.
        /// </summary>
        public static string Until(string text, int seconds = 15)
        {
            string shown = null;
            WaitFor(() => (shown = Screen.Look()).Contains(text), () => $"'{text}' is not shown:\n{shown}", seconds);
            return shown;
        }

        /// <summary>
        /// Waits until a printed line (toast, alert) holds the text.
        /// </summary>
        public static void Printed(string text, int seconds = 15)
        {
            int found = -1;
            WaitFor(() => (found = Screen.Transcript.Skip(__seen).ToList().FindIndex(l => l.Contains(text))) >= 0,
                () => $"'{text}' was not printed:\n{string.Join("\n", Screen.Transcript.Skip(__seen))}", seconds);
            __seen += found + 1;
        }

        /// <summary>
        /// Waits until the lock got a command that holds the text.
        /// </summary>
        public static void LockGot(string text, int seconds = 15)
        {
            WaitFor(() => Lock.Commands.Skip(__lockSeen).Any(c => c.Contains(text)),
                () => $"the lock did not get '{text}':\n{string.Join("\n", Lock.Commands.Skip(__lockSeen))}", seconds);
        }

        private static void WaitFor(Func<bool> done, Func<string> failure, int seconds)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.UtcNow > deadline)
                    throw new XunitException(failure());
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The number the screen gives the nth element shown as the text.
        /// </summary>
        public static string Nth(string shownText, int nth)
        {
            return Screen.Look().Split('\n').Where(l => l.EndsWith("] " + shownText)).Select(l => l.Trim().Split(']')[0].TrimStart('[')).ElementAt(nth - 1);
        }

        /// <summary>
        /// Lets the app's network work finish.
        /// </summary>
        public static void Settle(double seconds = 1) => Thread.Sleep(TimeSpan.FromSeconds(seconds));

        /// <summary>
        /// Stores a second device, a door lock with no points, beside the room controller.
        /// </summary>
        public static void SaveDoorLock()
        {
            App.Database.SaveDevice(new DeviceInfo { UniqueId = "DOOR-1", HostName = "door", DeviceType = DeviceType.DoorLock, PointInfos = new List<DevicePointInfo>() });
        }

        public static void ConnectOverWifi()
        {
            Screen.Tap("Connect over WiFi");
            Until("Connected over WiFi (Local)");
        }
    }
}

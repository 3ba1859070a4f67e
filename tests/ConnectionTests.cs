using System.Linq;
using Android.Host;
using SyveNo.ClientApp;
using SyveNo.ClientApp.Communication.Mqtt;
using Xunit;
using static SyveNo.Tests.Harness;

namespace SyveNo.Tests
{
    /// <summary>
    /// Set up a lock, connect over Wi-Fi and over the cloud, setup again behind the PIN.
    /// </summary>
    public class ConnectionTests
    {
        /// <summary>
        /// Searches, finds the one lock, opens its configuration and types the serial number.
        /// </summary>
        private static void FindLockAndType(string serial)
        {
            Screen.Tap("Search");
            // Configure only appears after the search has listed the device, so the wait must come
            // before the tap.
            Until("Found 1 lock devices.");
            Screen.Tap("Configure");
            Screen.Type("Serial", serial);
        }

        [Fact]
        public void SetupFindsChecksAndStoresTheLock()
        {
            Start(storedLock: false);
            FindLockAndType(Serial);
            // Two taps before the lock answers.
            var printed = Screen.Transcript.Count;
            // Both taps run in one main-thread call, so the second OK arrives before the lock's
            // reply is handled; the check below then asserts that this double submit prints no
            // error line.
            MainThread.Invoke(() => { Screen.Tap("OK"); Screen.Tap("OK"); return 0; });
            Until("Configuration done for lock Device.");
            // Gives any late error from the second tap time to reach the transcript before the
            // lines after `printed` are scanned.
            Settle(0.5);
            Assert.DoesNotContain(Screen.Transcript.Skip(printed), l => l.StartsWith("error:"));
            // Declining the dialog leads to the welcome page; Single fails on zero or on more than
            // one stored device, and the stored id is the lock's id, not its serial.
            Screen.Answer(false);
            Until("(Connect over WiFi)");
            Assert.Equal(LockId, App.Database.GetAllDevices().Single().UniqueId);
        }

        /// <summary>
        /// Runs once for a serial the lock does not have and once for an empty one; both must give
        /// the same message and store nothing.
        /// </summary>
        [Theory]
        [InlineData("SN-WRONG")]
        [InlineData("")]
        public void SetupRefusesAWrongOrEmptySerialNumber(string serial)
        {
            Start(storedLock: false);
            FindLockAndType(serial);
            Screen.Tap("OK");
            Until("Invalid Serial Number !");
            Assert.Empty(App.Database.GetAllDevices());
        }

        [Fact]
        public void SetupNeedsWifiAndALock()
        {
            Start(storedLock: false);
            // On mobile data the search must stop early: no SSDP search may reach the lock after
            // the count taken here.
            Network.Set("mobile");
            var commands = Lock.Commands.Count;
            Screen.Tap("Search");
            Printed("Your phone is not connected to Wifi network.");
            // Waits a second so that a late search would still show up in the lock's commands.
            Settle();
            Assert.DoesNotContain("ssdp M-SEARCH", Lock.Commands.Skip(commands));

            Network.Set("wifi");
            FindLockAndType(Serial);
            // Stopping the lock after the serial is typed means the serial check gets no answer.
            Lock.StopAsync().Wait();
            try
            {
                // A lock that stops answering refuses the serial number.
                Screen.Tap("OK");
                Until("Invalid Serial Number !");
                Screen.Answer(false);
                // Start relaunches and resets the app; with the lock still stopped, a new search
                // finds nothing.
                Start(storedLock: false);
                Screen.Tap("Search");
                Until("No lock device found !");
            }
            finally
            {
                // The next tests need a running lock.
                RestartLock();
            }
        }

        [Fact]
        public void WifiConnectChecksTheLockAndUsesItsBroker()
        {
            Start(storedLock: true);
            // Wi-Fi connect reads this flag from the lock and stores it; it is reset in finally
            // because Lock.Info outlives this test.
            Lock.Info.IsInApMode = true;
            try
            {
                ConnectOverWifi();
                // A client on the local broker shows the app really connected there.
                Assert.True(Lock.ClientCountAsync(cloud: false).Result > 0);
                Assert.True(App.Database.GetAllDevices().Single().IsInApMode);

                // The AP mode written back disables the cloud button.
                Screen.Select("Exit");
                Assert.Contains("(Connect over Cloud) (disabled)", Until("(Connect over WiFi)"));
            }
            finally
            {
                Lock.Info.IsInApMode = false;
            }
        }

        [Fact]
        public void WifiConnectNeedsWifiAndAnAnsweringLock()
        {
            Start(storedLock: true);
            // With no network at all, Wi-Fi connect refuses before it tries to reach the lock.
            Network.Set("none");
            Screen.Tap("Connect over WiFi");
            Printed("Your phone is not connected to Wifi network.");

            Network.Set("wifi");
            try
            {
                // A lock that answers but whose broker is down.
                Lock.StopBrokerAsync(cloud: false).Wait();
                Screen.Tap("Connect over WiFi");
                Printed("No Local Device Found !");
                Assert.Contains("(Connect over WiFi)", Screen.Look());

                // With the whole lock stopped, the message is the same and the app stays on the
                // welcome page.
                Lock.StopAsync().Wait();
                Screen.Tap("Connect over WiFi");
                Printed("No Local Device Found !");
                Assert.Contains("(Connect over WiFi)", Screen.Look());
            }
            finally
            {
                RestartLock();
            }
        }

        [Fact]
        public void CloudConnectUsesTheCloudBroker()
        {
            Start(storedLock: true);
            // The cloud connection is made with a second device stored beside the lock.
            SaveDoorLock();
            Screen.Tap("Connect over Cloud");
            Until("Connected over Cloud");
            Assert.True(Lock.ClientCountAsync(cloud: true).Result > 0);

            // Stopped, the app leaves the broker.
            CommFactory.Stop().Wait();
            // Gives the disconnect time to reach the broker before its client count is read.
            Settle(0.5);
            Assert.Equal(0, Lock.ClientCountAsync(cloud: true).Result);
        }

        [Fact]
        public void CloudConnectNeedsInternetAndTheBroker()
        {
            Start(storedLock: true);
            Network.Set("none");
            Screen.Tap("Connect over Cloud");
            Printed("Your phone is not connected to an active Internet connection.");

            // Mobile data counts as Internet, so this time the failure comes from the stopped
            // cloud broker.
            Network.Set("mobile");
            Lock.StopBrokerAsync(cloud: true).Wait();
            try
            {
                Screen.Tap("Connect over Cloud");
                Printed("Could not connect to Device Over Cloud!");
                // After the failure, the welcome page offers both buttons again.
                Assert.Contains("(Connect over WiFi)", Until("(Connect over Cloud)"));
            }
            finally
            {
                RestartLock();
            }
        }

        /// <summary>
        /// The default PIN set by Start opens Setup; a wrong PIN or an empty one leaves the welcome
        /// page.
        /// </summary>
        [Theory]
        [InlineData("1234", "== Setup ==")]
        [InlineData("9999", "(Connect over WiFi)")]
        [InlineData("", "(Connect over WiFi)")]
        public void SetupAgainNeedsTheSecurityPin(string pin, string shown)
        {
            Start(storedLock: true);
            Screen.Tap("Setup");
            Screen.Type("PIN", pin);
            Screen.Tap("OK");
            // Waits so that a late page change is already on screen; otherwise Until could pass on
            // the welcome page before it leaves.
            Settle(0.5);
            Until(shown);
        }
    }
}

using System.Linq;
using System.Text;
using Android.Host;
using SyveNo.ClientApp;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Xamarin.Forms;
using Xunit;
using static SyveNo.Tests.Harness;

namespace SyveNo.Tests
{
    /// <summary>
    /// The lock's alerts, and the Android alert service.
    /// </summary>
    public class AlertTests
    {
        [Fact]
        public void AlertsAreStoredAndListedNewestFirst()
        {
            Start(storedLock: true);
            ConnectOverWifi();
            for (int i = 1; i <= 12; i++)
                Lock.SendAlertAsync($"Door {i:00}").Wait();
            Settle();
            Screen.Select("Alerts");
            var shown = Until("Door 12");
            Assert.True(shown.IndexOf("Door 12") < shown.IndexOf("Door 03"));
            Assert.DoesNotContain("Door 02", shown);
            Assert.Equal(10, App.Database.GetAlerts().Count());

            Screen.Tap(Nth("(Clear)", 1));
            Assert.DoesNotContain("Door 12", Until("Door 11"));

            Lock.SendAlertAsync("Window open", DeviceMessageType.AlertMessage).Wait();
            Until("Window open");

            Screen.Tap("Clear All");
            Settle(0.5);
            Assert.DoesNotContain("(Clear)", Screen.Look());
        }

        [Fact]
        public void MessagesThatAreNoAlertsStoreNothing()
        {
            Start(storedLock: true);
            ConnectOverWifi();
            Screen.Select("Alerts");
            DashboardTests.Publish(new DeviceMessageBase { MessageType = DeviceMessageType.HubInfo, ClientId = LockId });
            DashboardTests.Publish(Encoding.UTF8.GetBytes("not a message"));
            Lock.SendAlertAsync("Window open", DeviceMessageType.AlertMessage).Wait();
            Until("Window open");
            Assert.Single(App.Database.GetAlerts());
        }

        [Fact]
        public void AlertServiceShowsAlertsWhileItRuns()
        {
            Start(storedLock: true);
            Assert.False(App.IsAlertServiceRunning);
            ConnectOverWifi();
            Assert.True(App.IsAlertServiceRunning);
            Lock.SendAlertAsync("Gate open").Wait();
            Printed("toast: Gate open");

            Screen.Select("Settings");
            Screen.Type("PIN", "1234");
            Screen.Tap("OK");
            Until("tab: Alert Service");
            Screen.Tap("Alert Service");
            Until("(Stop Alert Service)");
            Screen.Tap("Stop Alert Service");
            Until("(Start Alert Service)");
            Assert.False(App.IsAlertServiceRunning);
            Lock.SendAlertAsync("Gate shut").Wait();
            Settle();
            Assert.DoesNotContain("toast: Gate shut", Screen.Transcript);

            // The page follows a start made elsewhere.
            MainThread.Invoke(() => { DependencyService.Get<IAlertServiceManager>().StartAlertService(); return 0; });
            Until("(Stop Alert Service)");

            Screen.Select("Exit");
            Until("(Connect over WiFi)");
            Assert.False(App.IsAlertServiceRunning);
        }
    }
}

/*
 * Checks the pages behind the Settings PIN: the PIN check itself, changing the PIN and where the
 * new one applies, the Devices tab with edit, delete, reset and refresh, and About and Exit. Each
 * test starts from Harness.Start with PIN 1234 and the lock stored, and most connect over Wi-Fi
 * first. OpenDevicesTab and ShowDevicesTab go through the PIN dialog each time the tab is reached.
 */
using System.Linq;
using Android.Host;
using SyveNo.ClientApp;
using SyveNo.ClientApp.Data;
using Xunit;
using static SyveNo.Tests.Harness;

namespace SyveNo.Tests
{
    /// <summary>
    /// Settings behind the PIN, change PIN, the devices tab, About and Exit.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// The default is the PIN that Start stores.
        /// </summary>
        private static void OpenSettings(string pin = "1234")
        {
            Screen.Select("Settings");
            Screen.Type("PIN", pin);
            Screen.Tap("OK");
        }

        [Fact]
        public void SettingsOpenOnlyWithTheRightPin()
        {
            Start(storedLock: true);
            ConnectOverWifi();
            // A wrong PIN and Cancel both give the same toast, and no tab is shown.
            OpenSettings("9999");
            Printed("toast: Invalid Security PIN !");
            Screen.Select("Settings");
            Screen.Tap("Cancel");
            Printed("toast: Invalid Security PIN !");
            Assert.DoesNotContain("tab:", Screen.Look());

            OpenSettings();
            Assert.Contains("tab: Alert Service", Until("tab: Change PIN (shown)"));
        }

        [Fact]
        public void ChangedPinGatesSettingsAndSetup()
        {
            Start(storedLock: true);
            ConnectOverWifi();
            OpenSettings();
            Until("(Change PIN)");
            // Nth gives the number the screen shows for the first Change PIN button.
            Screen.Tap(Nth("(Change PIN)", 1));
            // "4a6b8" shows as 468: the field keeps only the digits, as the next assert checks.
            Screen.Type("New PIN", "4a6b8");
            Assert.Contains("<New PIN: 468>", Screen.Look());
            Screen.Tap("OK");
            Until("New Security PIN has been set!");
            Screen.Answer(false);
            Settle(0.5);

            // After the change, the old PIN 1234 is refused.
            OpenSettings("1234");
            Printed("toast: Invalid Security PIN !");
            OpenSettings("468");
            Until("tab: Change PIN (shown)");
            // A new start of the database keeps the changed PIN.
            Assert.Equal("468", new TorbelixSqliteManager().GetSecurityPIN().PIN);

            // Exit leads back to the welcome page, where Setup now takes the new PIN too.
            Screen.Select("Exit");
            Until("(Setup)");
            Screen.Tap("Setup");
            Screen.Type("PIN", "468");
            Screen.Tap("OK");
            Until("== Setup ==");
        }

        [Fact]
        public void EmptyPinIsRefused()
        {
            Start(storedLock: true);
            ConnectOverWifi();
            OpenSettings();
            Until("(Change PIN)");
            Screen.Tap(Nth("(Change PIN)", 1));
            // OK with the PIN field still empty.
            Screen.Tap("OK");
            Until("Invalid Security PIN! Please enter a valid numeric PIN.");
            Screen.Answer(false);
            // The refused change leaves the PIN at 1234.
            Assert.Equal("1234", App.Database.GetSecurityPIN().PIN);
        }
    
        /// <summary>
        /// Each call starts the app afresh and connects over the chosen link before the tab is
        /// opened.
        /// </summary>
        private static void OpenDevicesTab(bool cloud = false)
        {
            Start(storedLock: true);
            Screen.Tap(cloud ? "Connect over Cloud" : "Connect over WiFi");
            Until(cloud ? "Connected over Cloud" : "Connected over WiFi (Local)");
            ShowDevicesTab();
        }

        private static void ShowDevicesTab()
        {
            OpenSettings();
            Until("tab: Devices");
            Screen.Tap("Devices");
            Until("(Refresh Database)");
        }

        [Fact]
        public void DevicesTabEditsThePointNames()
        {
            OpenDevicesTab();
            Screen.Tap("Edit");
            // Each call types into the first empty name field: after "Front door" fills the first,
            // Nth with the same text finds the second.
            Screen.Type(Nth("<Point name: >", 1), "Front door");
            Screen.Type(Nth("<Point name: >", 1), "Back door");
            Screen.Tap("OK");
            Until("(Edit)");

            Screen.Tap("Edit");
            Screen.Type(Nth("<Point name: Front door>", 1), "Garage");
            // Cancel drops "Garage", so the names stay as saved in the database, in pin order.
            Screen.Tap("Cancel");
            Until("(Edit)");
            Assert.Equal(new[] { "Front door", "Back door" }, App.Database.GetAllDevices().Single().Points.Select(p => p.Name));

            // Started again, the room controller shows the saved names.
            Screen.Launch();
            // Launch without Start keeps the database, so the page reads the saved names.
            ConnectOverWifi();
            Screen.Select("Room Controller");
            Assert.Contains("Back door", Until("Front door"));
        }

        [Fact]
        public void DevicesTabDeletesOnlyOnYes()
        {
            OpenDevicesTab();
            // The first delete is declined and keeps the device; the second is confirmed and also
            // removes its Edit button.
            Screen.Tap("Delete");
            Until("Are you sure you want to delete this device?");
            Screen.Answer(false);
            Settle(0.5);
            Assert.Single(App.Database.GetAllDevices());

            Screen.Tap("Delete");
            Until("Are you sure you want to delete this device?");
            Screen.Answer(true);
            Settle(0.5);
            Assert.Empty(App.Database.GetAllDevices());
            Assert.DoesNotContain("(Edit)", Screen.Look());
        }

        [Fact]
        public void DevicesTabResetsTheLockAndRefreshesTheDatabase()
        {
            OpenDevicesTab();
            // The first reset is declined; only the confirmed one may send a RestartCommand, and
            // Single counts over every command since the lock last started.
            Screen.Tap("Reset");
            Until("Are you sure you want to reset the lock device?");
            Screen.Answer(false);
            Settle(0.5);
            Screen.Tap("Reset");
            Screen.Answer(true);
            Until("Device is Resetting.");
            LockGot("mqtt 1884 RestartCommand");
            Assert.Single(Lock.Commands, c => c.Contains("RestartCommand"));
            // Declining the dialog after the reset leads back to the welcome page.
            Screen.Answer(false);
            Until("(Connect over WiFi)");

            ConnectOverWifi();
            ShowDevicesTab();
            // Refreshing the database leads to Setup and leaves the alert service stopped.
            Screen.Tap("Refresh Database");
            Until("== Setup ==");
            Assert.False(App.IsAlertServiceRunning);
        }

        [Fact]
        public void DevicesTabIsDisabledInCloudMode()
        {
            // Over the cloud, the Devices tab shows all of its actions disabled.
            OpenDevicesTab(cloud: true);
            var shown = Screen.Look();
            Assert.Contains("(Refresh Database) (disabled)", shown);
            Assert.Contains("(Edit) (disabled)", shown);
            Assert.Contains("Delete (context action) (disabled)", shown);
        }

        [Fact]
        public void AboutAndExit()
        {
            Start(storedLock: true);
            ConnectOverWifi();
            Screen.Select("About");
            Assert.Contains("Star Smart Lock", Until("== About =="));

            Screen.Select("Exit");
            Until("(Connect over WiFi)");
            // Exit stops the alert service and sets the connection status back to Unknown.
            Assert.False(App.IsAlertServiceRunning);
            Assert.Equal(ConnectionStatus.Unknown, App.ConnectionStatus);
        }
    }
}

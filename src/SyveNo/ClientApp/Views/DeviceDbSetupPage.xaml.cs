/*
 * Manages the stored device list: it shows every device from App.Database and lets the user edit,
 * delete or reset one, or return to setup. In cloud mode the page and its refresh button are
 * disabled. Leaving for setup, or exiting after a reset, first stops the alert service if it is
 * running. It then sets App.ConnectionStatus to Unknown and replaces Application.Current.MainPage
 * instead of pushing a page. Each edit or delete reloads the list from the database.
 */
using Torbelix.Automation.Pcl.Common.Models;
using DradeRix.ClientApp.Views;
using Rssdp;
using SyveNo.ClientApp.Communication.Mqtt;
using SyveNo.ClientApp.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp.Views
{
    public partial class DeviceDbSetupPage : ContentPage
    {
        public DeviceDbSetupPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance so the enabled state follows the current App.UseCloudComm
            // before the list is loaded.
            CheckForCloudMode();

            var devices = App.Database.GetAllDevices(true).ToList();
            lvDevices.ItemsSource = devices;
        }

        private void ExitApp()
        {
            // Stops the service only when a manager is registered and App reports it running;
            // otherwise the stop call is skipped.
            IAlertServiceManager alertServiceManager = DependencyService.Get<IAlertServiceManager>(DependencyFetchTarget.GlobalInstance);
            if (alertServiceManager != null && App.IsAlertServiceRunning)
            {
                alertServiceManager.StopAlertService();
            }
            App.ConnectionStatus = ConnectionStatus.Unknown;
            // Replacing MainPage discards the current navigation stack, leaving WelcomePage as the
            // new root.
            Application.Current.MainPage = new WelcomePage();
        }

        private void CheckForCloudMode()
        {
            if (App.UseCloudComm)
            {
                this.IsEnabled = false;
                btnRefreshDatabase.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;
                btnRefreshDatabase.IsEnabled = true;
            }
        }
        
        private void OnRefreshDatabaseClicked(object sender, EventArgs args)
        {
            // Repeats the disabled-button rule, so a refresh never proceeds in cloud mode even if
            // this handler is invoked directly.
            if (App.UseCloudComm)
            {
                return;
            }

            IAlertServiceManager alertServiceManager = DependencyService.Get<IAlertServiceManager>(DependencyFetchTarget.GlobalInstance);
            if (alertServiceManager != null && App.IsAlertServiceRunning)
            {
                alertServiceManager.StopAlertService();
            }
            App.ConnectionStatus = ConnectionStatus.Unknown;
            // Same teardown as ExitApp, but it lands on SetupPage.
            Application.Current.MainPage = new SetupPage();
        }

        public async void SearchForDevices()
        {
            using (var deviceLocator = new SsdpDeviceLocator())
            {
                var devicesFound = (await deviceLocator.SearchAsync()).Where(d => d.NotificationType == "STARLOCK").ToList();
                foreach (DiscoveredSsdpDevice foundDevice in devicesFound)
                {
                    var device = await foundDevice.GetDeviceInfo();
                    if (device.DeviceType == "STARLOCK")
                    {
                        string uniqueId = device.SerialNumber;
                        string hostName = foundDevice.DescriptionLocation.Host;

                        DeviceInfo deviceInfo = new DeviceInfo();
                        deviceInfo.DeviceType = DeviceType.MirovioEDL;
                        deviceInfo.HostName = hostName;
                        deviceInfo.UniqueId = uniqueId;
                        deviceInfo.LocalIp = hostName;
                    }
                }
            }
        }

        public async void OnEditDevice(object sender, EventArgs e)
        {
            // The row's DeviceModel is taken from the sender's BindingContext.
            var mi = sender as BindableObject;
            if (mi == null)
            {
                return;
            }

            DeviceModel model = mi.BindingContext as DeviceModel;
            // The same model instance is bound to the editor and later passed to UpdateDevice.
            var deviceEditor = new DeviceEditorPage() { BindingContext = model };
            await Navigation.PushModalAsync(deviceEditor);

            bool updateRequired = await deviceEditor.PageClosedTask; //update list only if user has saved the edited device
            if (updateRequired)
            {
                var db = App.Database;
                // After the save, the list is rebuilt from the database rather than patched in
                // place.
                db.UpdateDevice(model, true);

                var devices = db.GetAllDevices(true).ToList();
                lvDevices.ItemsSource = devices;
            }
        }

        public async void OnDeleteDevice(object sender, EventArgs e)
        {
            // Expects a MenuItem whose CommandParameter carries the DeviceModel; if that parameter
            // is not a DeviceModel, the handler ends.
            MenuItem mi = (MenuItem)sender;

            DeviceModel model = mi.CommandParameter as DeviceModel;
            if (model == null)
            {
                return;
            }

            var db = App.Database;

            if (db != null)
            {
                // The device is deleted and the list reloaded only when the user answers Yes.
                bool response = await DisplayAlert("Star Smart Lock", "Are you sure you want to delete this device?", "Yes", "No");
                if (response)
                {
                    db.DeleteDevice(model);

                    var devices = db.GetAllDevices(true).ToList();
                    lvDevices.ItemsSource = devices;
                }

            }
        }

        private async void OnResetDevice(object sender, System.EventArgs args)
        {
            Button btn = sender as Button;
            if (btn == null)
            {
                return;
            }

            // The tapped button's BindingContext supplies the device to reset.
            DeviceModel deviceModel = btn.BindingContext as DeviceModel;
            if (deviceModel == null)
            {
                return;
            }

            bool response = await DisplayAlert("Star Smart Lock", "Are you sure you want to reset the lock device?", "Ok", "Cancel");
            if (response)
            {
                // The restart command is sent without awaiting any reply. The user is then told to
                // reconnect later, and ExitApp returns the app to WelcomePage.
                CommFactory.SendDeviceRestartCommand(deviceModel);

                await DisplayAlert("Star Smart Lock", "Device is Resetting. App will also be closed here. You will need to reconnect to device again when device is ready.", "Ok");
                ExitApp();
            }
        }
    }
}

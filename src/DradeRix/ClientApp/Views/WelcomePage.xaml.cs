/*
 * Lets the user choose how the app reaches the registered lock: local MQTT over Wifi or MQTT
 * through the cloud. A PIN-protected button leads back to setup. Each connect handler first checks
 * connectivity, then sets App.UseCloudComm and shows the busy overlay. It starts the matching MQTT
 * connection through CommFactory and, on success, replaces the root page with MainPage. The local
 * path first runs ValidateLocalDevice, which asks the stored device's address over HTTP and falls
 * back to an SSDP search. It then writes the refreshed address and AP-mode flag back to the
 * database. The first device in the database is treated as the main device throughout.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DradeRix.ClientApp.Communication;
using Torbelix.Automation.Pcl.Common.Models;
using SyveNo.ClientApp;
using SyveNo.ClientApp.Communication.Mqtt;
using SyveNo.ClientApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DradeRix.ClientApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cloud button is disabled while the stored device is in AP mode. With no stored
        /// device, the button is left as it is.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Disable the cloud button when the device is in AP mode!

            var mainDevice = App.Database.GetAllDevices().ToList().FirstOrDefault();
            if(mainDevice == null)
            {
                return;
            }

            btnCloudConnect.IsEnabled = !mainDevice.IsInApMode;
        }

        /// <summary>
        /// Callers turn the overlay on before a long operation and off after it.
        /// </summary>
        void ToggleBusy(bool isBusy)
        {
            busyContainer.IsVisible = isBusy;
            busyIndicator.IsVisible = isBusy;
            busyIndicator.IsRunning = isBusy;
        }
        
        /// <summary>
        /// Setup is opened again only when the PIN page closes with true; otherwise this page
        /// stays.
        /// </summary>
        async void OnSetupClicked(object sender, EventArgs args)
        {
            var pinPage = new SecurityPinPage();
            await Navigation.PushModalAsync(pinPage);

            var result = await pinPage.PageClosedTask;

            if (result)
            {
                Application.Current.MainPage = new SetupPage();
            }
            
        } 


        async void OnConnectOverWifiClicked(object sender, EventArgs args)
        {
            var isWifiConnected = App.NetworkInfoService.IsConnectedToWifi();
            // Null, meaning unknown, counts as connected, as in SetupPage.
            if (isWifiConnected != null && !isWifiConnected.Value)
            {
                UserMessageHelper.ShowToast("Your phone is not connected to Wifi network. Please connect to your local Wifi network to control your devices. ");
                return;
            }


            ToggleBusy(true);
            App.UseCloudComm = false;
            // Also refreshes the stored device record as a side effect.
            var isDevice = await ValidateLocalDevice();
            if (isDevice)
            {
                // A lock whose broker cannot be reached is reported as the lock not found.
                try
                {
                    await CommFactory.StartLocalMqttAsync();
                    // One-second pause after the broker connection starts, before the root page is
                    // swapped.
                    await Task.Delay(1000);
                    Application.Current.MainPage = new MainPage();
                }
                catch
                {
                    UserMessageHelper.ShowToast("No Local Device Found !");
                }
            }
            else
            {
                UserMessageHelper.ShowToast("No Local Device Found !");
            }
            
            // Reached on every path because exceptions are caught above. On success the page has
            // already been replaced.
            ToggleBusy(false);
            
        }

        /// <summary>
        /// Returns true when some device answers, either at the stored address or as the first SSDP
        /// result. For example, if the stored address gives null or throws, the search runs and its
        /// first device is used. If that device's UniqueId matches the stored one, the record is
        /// updated and saved. If the ids differ, the record is left unchanged but true is still
        /// returned.
        /// </summary>
        async Task<bool> ValidateLocalDevice()
        {
            // 1. Get Local Device from DB!
            // 2. See if it is responding over HTTP!
            // 2.1 If so we save device with found local ip!
            // 2.2 If not we start SSDP and update db with found local!
            // 3. If none found then return FALSE!
            DeviceInfo newLocalDevice = null;
            // With no stored device, nothing is probed and the method returns false.
            var dbMainDevice = App.Database.GetAllDevices().ToList().FirstOrDefault();
            if(dbMainDevice != null)
            {
                try
                {
                    var info = await TorbelixSsdpService.GetDeviceRegInfoOverHttp(dbMainDevice.IpAddress);
                    // A null reply leads to the same SSDP fallback as an exception.
                    if(info != null)
                    {
                        newLocalDevice = info;
                    }
                    else
                    {
                        var lst = await TorbelixSsdpService.SearchForDevices();
                        if (lst != null && lst.Any())
                        {
                            newLocalDevice = lst.FirstOrDefault();
                        }
                    }
                }
                catch(Exception ex)
                {
                    var lst = await TorbelixSsdpService.SearchForDevices();
                    if (lst != null && lst.Any())
                    {
                        newLocalDevice = lst.FirstOrDefault();
                    }
                }
            }

            if (newLocalDevice != null)
            {
                // Only a device with the same id updates the database.
                if (dbMainDevice.UniqueId == newLocalDevice.UniqueId)
                {
                    if (dbMainDevice.IpAddress != newLocalDevice.LocalIp)
                        dbMainDevice.IpAddress = newLocalDevice.LocalIp;

                    if (dbMainDevice.UniqueId != newLocalDevice.UniqueId)
                        dbMainDevice.UniqueId = newLocalDevice.UniqueId;

                    // This flag decides whether OnAppearing enables the cloud button next time.
                    if(dbMainDevice.IsInApMode != newLocalDevice.IsInApMode)
                        dbMainDevice.IsInApMode = newLocalDevice.IsInApMode;

                    App.Database.UpdateDevice(dbMainDevice);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        async void OnConnectOverCloudClicked(object sender, EventArgs args)
        {
            var isInternet = App.NetworkInfoService.IsConnected();
            // Null counts as connected; only an explicit false stops.
            if (isInternet != null && !isInternet.Value)
            {
                UserMessageHelper.ShowToast("Your phone is not connected to an active Internet connection. Please connect to Internet to control your devices. ");
                return;
            }


            // Set before the attempt and left true if the connection fails.
            App.UseCloudComm = true;
            ToggleBusy(true);

            
            try
            {
                await CommFactory.StartCloudMqttAsync();
                await Task.Delay(1000);
                Application.Current.MainPage = new MainPage();
            }
            catch
            {
                // Any exception while starting the cloud connection shows this message, and the
                // overlay is cleared afterwards.
                UserMessageHelper.ShowToast("Could not connect to Device Over Cloud! Please check if you have an active Internet connection. ");
            }

            ToggleBusy(false);

        }
    }
}

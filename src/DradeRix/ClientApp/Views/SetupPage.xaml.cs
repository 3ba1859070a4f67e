/*
 * Finds lock devices on the local network and registers the first one found. The search button
 * clears the stored devices, runs an SSDP search, keeps the result in foundDevices and swaps the
 * Setup and Configure buttons to match. Configure opens a serial-number page for the first found
 * device and waits for it to close. Only when that page reports success is the device saved and
 * the root page replaced with WelcomePage. A search must therefore finish before Configure is
 * used.
 */
using System;
using System.Threading.Tasks;
using DradeRix.ClientApp.Communication;
using Torbelix.Automation.Pcl.Common.Models;
using SyveNo.ClientApp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Collections.Generic;
using System.Linq;

namespace DradeRix.ClientApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupPage : ContentPage
    {
        /// <summary>
        /// Last search result, written by OnSetupDevices and read by OnDoneClicked.
        /// </summary>
        List<DeviceInfo> foundDevices;



        public SetupPage ()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Marshals the overlay changes to the main thread, so the method can be called from any
        /// thread.
        /// </summary>
        void ToggleBusy(bool isbusy)
        {
            Device.BeginInvokeOnMainThread(() => 
            { 
                busyContainer.IsVisible = isbusy; 
                busyIndicator.IsVisible = isbusy; 
                busyIndicator.IsRunning = isbusy; 
            });
        }

        async void OnSetupDevices(object sender, EventArgs args)
        {
            // If the Wifi check below returns early, Configure stays hidden and Setup keeps its
            // current state.
            btnConfigure.IsVisible = false; // We do this once this is clicked!. If no devices found button is re-activated below! 

            var isWifiConnected = App.NetworkInfoService.IsConnectedToWifi();
            // A null result, meaning the state is unknown, is treated as connected. Only an
            // explicit false stops the search.
            if (isWifiConnected != null && !isWifiConnected.Value)
            {
                UserMessageHelper.ShowToast("Your phone is not connected to Wifi network. Please connect to your local Wifi network to control your devices. ");
                return;
            }

                ToggleBusy(true);

                // Stored devices are cleared before the search, so nothing stays registered until
                // OnDoneClicked saves a device.
                App.Database.CleanDevices();

                // DO  Search Operation Here!! 
                var list = await TorbelixSsdpService.SearchForDevices();
                foundDevices = list as List<DeviceInfo>;

                ToggleBusy(false);

                // For example, 2 results show "Found 2 lock devices.", hide Setup and show
                // Configure. 0 results show Setup again so the search can be retried.
                if (foundDevices.Count > 0)
                {
                    lblMessage.Text = $"Found {foundDevices.Count} lock devices.";
                    btnSetup.IsVisible = false;
                    btnConfigure.IsVisible = true;
                }
                else
                {
                    lblMessage.Text = $"No lock device found !";
                    btnSetup.IsVisible = true;
                    btnConfigure.IsVisible = false;
                }
            

        }

        async void OnDoneClicked(object sender, EventArgs args)
        {
            if (foundDevices.Count > 0)
            {
                // Only the first found device is configured; any others are ignored.
                var mainDevice = foundDevices.First();

                if (mainDevice != null)
                {
                    var pinPage = new SerialNumPage(mainDevice);
                    await Navigation.PushModalAsync(pinPage);

                    // Completes when the modal page closes. True means the serial number was
                    // accepted.
                    var result = await pinPage.PageClosedTask;

                    if (result)
                    {

                        // Save device and go!
                        App.Database.SaveDevice(mainDevice);

                        // Inform of completion,wait for a few seconds then load to main page.
                        var info = $"Configuration done for lock Device.";
                        await DisplayAlert("Star Smart Lock", info, "Ok");

                        // Short pause before the root page is replaced, which discards this page.
                        await Task.Delay(1000);
                        Application.Current.MainPage = new WelcomePage();
                    }
                    else
                    {
                        // The device is not saved, and foundDevices is kept so Configure can be
                        // tried again.
                        await DisplayAlert("Star Smart Lock", "Invalid Serial Number !", "Ok");
                    }
                }

            }
        }
    }
}

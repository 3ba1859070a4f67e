/*
 * Lists every stored device, reloading it from App.Database each time the page appears. Tapping a
 * device whose type is RoomController opens a RoomControllerPage bound to that device. Taps on
 * other device types, or on items that are not a DeviceModel, do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveNo.ClientApp.Models;
using Torbelix.Automation.Pcl.Common.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SyveNo.ClientApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class RoomDevicesPage : ContentPage
	{
		public RoomDevicesPage ()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Reloads on every appearance so the list is fresh after returning from a controller
        /// screen. All stored devices are listed, since nothing assigns rooms.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // getAvailableOnly: false asks for all devices rather than only the available ones,
            // and the result is materialised as a list before it is bound.
            List<DeviceModel> devices = (App.Database.GetAllDevices(getAvailableOnly: false)).ToList();
            LvDevices.ItemsSource = devices;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        void OnRoomItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        async void OnRoomItemTapped(object o, ItemTappedEventArgs e)
        {
            var device = e.Item as DeviceModel;
            if (device == null)
                return;
            // Only RoomController has a destination page; every other type falls to default and
            // the user stays on this page.
            switch(device.DeviceType)
            {
                case DeviceType.RoomController:
                    // The tapped DeviceModel becomes the new page's BindingContext, so the
                    // controller page binds directly to that device instance.
                    await Navigation.PushAsync(new RoomControllerPage() { BindingContext = device });
                    break;
                default:
                    break;
            }
        }
    }
}

/*
 * Hosts the app's menu-and-detail shell. Picking a menu item creates a new instance of its target
 * page type, wraps it in a fresh NavigationPage and shows it as the detail; the settings page is
 * first gated behind a modal PIN prompt. While on screen, the page starts the alert service if it
 * is not yet running and listens to the CommFactory message event, storing each received device
 * alert in the app database. The subscription is removed on disappearing, so it exists only while
 * the page is shown.
 */
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using DradeRix.ClientApp.Views;
using Newtonsoft.Json;
using SyveNo.ClientApp.Communication;
using SyveNo.ClientApp.Models;
using SyveNo.ClientApp.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CommFactory = SyveNo.ClientApp.Communication.Mqtt.CommFactory;

namespace SyveNo.ClientApp
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();

            masterPage.MenuListView.ItemSelected += MenuListView_ItemSelected;
        }
        
        /// <summary>
        /// Any exception while prompting for the PIN or building the target page is swallowed,
        /// leaving the current detail unchanged; the selection is still cleared afterwards.
        /// </summary>
        private async void MenuListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            TorbelixMenuItem item = e.SelectedItem as TorbelixMenuItem;
            // Clearing the selection below raises this handler again with a null item, which this
            // check ignores.
            if (item != null)
            {
                if (item.TargetPageType != null)
                {
                    try
                    {
                        if(item.TargetPageType == typeof(SettingsTabPage))
                        {
                            SecurityPinPage securityPinPage = new SecurityPinPage();
                            await Navigation.PushModalAsync(securityPinPage);
                            // Waits until the PIN page closes; its result tells whether the
                            // entered PIN was accepted.
                            var validPin = await securityPinPage.PageClosedTask;
                            if(validPin)
                            {
                                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetPageType));
                            }
                            else
                            {
                                UserMessageHelper.ShowToast("Invalid Security PIN !");
                            }
                        }
                        else
                        {
                            // Activator.CreateInstance needs a public parameterless constructor on
                            // the target type, and the instance must be a Page for the cast to
                            // succeed.
                            Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetPageType));
                        }
                       
                    }
                    catch (Exception)
                    {
                    }
                }

                // Resetting the selection lets the same item be chosen again, and hiding the
                // master brings the detail into view.
                masterPage.MenuListView.SelectedItem = null;
                IsPresented = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var service = DependencyService.Get<IAlertServiceManager>();
            // The service is started only when no platform manager is missing and the app flag
            // says it is not already running.
            if (service != null && !App.IsAlertServiceRunning)
            {
                service.StartAlertService();
            }
            
            CommFactory.MessageRecieved += MqttSrv_MessageRecieved;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            CommFactory.MessageRecieved -= MqttSrv_MessageRecieved;
        }

        private void MqttSrv_MessageRecieved(object sender, DeviceMessageBase e)
        {
            if (e == null)
            {
                return;
            }

            // Only device alerts that are ESP alert messages are stored; other messages are
            // ignored. The stored timestamp is the local time at receipt.
            if (e.MessageType == DeviceMessageType.DeviceAlert)
            {
                if (e is EspDeviceAlertMessage espAlert)
                {
                    AlertModel added = new AlertModel()
                    {
                        AlertId = espAlert.AlertId,
                        Text = espAlert.AlertMessage,
                        AlertTimeStamp = DateTime.Now
                    };
                    App.Database.AddAlert(added);
                }
            }
        }

        private void Instance_ConnectivityChanged(object sender, bool e)
        {

        }

    }
}

/*
 * Shows stored alerts and keeps the list current while the page is visible. On appearing it
 * subscribes to CommFactory.MessageRecieved and reloads from App.Database. On disappearing it
 * unsubscribes, so incoming alerts are saved only while this page is shown. Clearing one alert or
 * all of them reloads the list only when the database call reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using SyveNo.ClientApp.Communication.Mqtt;
using SyveNo.ClientApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp.Views
{
    public partial class AlertListPage : ContentPage
    {
        public AlertListPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the removal in OnDisappearing. Without that pairing, each appearance
            // would add another handler and every alert would be saved once per handler.
            CommFactory.MessageRecieved += MqttSrv_MessageRecieved;
            RefreshList();
        }

        private void RefreshList()
        {
            // Runs on the UI thread so that ItemsSource is set safely even when called from the
            // message event handler.
            Device.BeginInvokeOnMainThread(() =>
            {
                IEnumerable<AlertModel> alerts = App.Database.GetAlerts();
                // ToList hands the ListView a fixed snapshot rather than a lazy query.
                LvAlerts.ItemsSource = alerts.ToList();
            });
        }

        private void OnClearAll(object sender, EventArgs e)
        {
            if (App.Database.ClearAllAlerts())
            {
                RefreshList();
            }
        }

        private void OnClearAlert(object sender, EventArgs e)
        {
            // Each row's button carries its AlertModel as BindingContext; any other sender or
            // context is ignored.
            var button = sender as Button;

            if (button == null)
            {
                return;
            }

            var alert = button.BindingContext as AlertModel;
            if (alert == null)
            {
                return;
            }

            if (App.Database.ClearAlert(alert))
            {
                RefreshList();
            }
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

            // Stores only alert messages that really are EspDeviceAlertMessage instances; every
            // other message is dropped.
            if (e.MessageType == DeviceMessageType.AlertMessage)
            {
                var msg = e as EspDeviceAlertMessage;
                if (msg != null)
                {
                    // The timestamp is the phone's local time at receipt, not a time sent by the
                    // device.
                    var newAlert = new AlertModel() { AlertId = msg.AlertId, Text = msg.AlertMessage, AlertTimeStamp = DateTime.Now};
                    App.Database.AddAlert(newAlert);
                    RefreshList();
                }
                
            }
        }
    }
}

/*
 * Shows the active points of one device, taken from the binding context, and keeps their state in
 * step with feedback messages from CommFactory. Each appearance subscribes to MessageRecieved,
 * requests fresh device info, and rebuilds the header plus one view per relay point of a home
 * automation controller; disappearance unsubscribes and clears those views. OnOffFeedback or
 * ControllerInfoFeedback messages for this device are applied on the main thread, copying changed
 * IsActive, State and DimmerSteps values onto the matching point models that the views are bound
 * to.
 */
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Models;
using DradeRix.ClientApp.Views;
using SyveNo.ClientApp.Communication.Mqtt;
using SyveNo.ClientApp.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;

namespace SyveNo.ClientApp.Views
{
    public partial class RoomControllerPage : ContentPage
    {
        public RoomControllerPage()
        {
            InitializeComponent();
            InitCommService();

            // iOS gets a text-only refresh item and Android one with the refresh32 icon; both
            // request fresh data for the bound device.
            ToolbarItem refereshMenuItem = null;
            if (Device.RuntimePlatform == Device.iOS)
            {
                refereshMenuItem = new ToolbarItem("refresh", null, () =>
                {
                    OnRefresh();
                });
            }
            if (Device.RuntimePlatform == Device.Android)
            {
                refereshMenuItem = new ToolbarItem("refresh", "refresh32", () =>
                {
                    OnRefresh();
                });
            }

            this.ToolbarItems.Add(refereshMenuItem);
        }

        private void OnRefresh()
        {
            // Does nothing unless the binding context is a DeviceModel; the request covers only
            // that one device, and its reply arrives as a message handled by
            // MqttService_MessageRecieved.
            DeviceModel selectedDevice = this.BindingContext as DeviceModel;
            if (selectedDevice == null)
            {
                return;
            }
            CommFactory.SendRoomDevicesInfoRequest(new List<DeviceModel>() { selectedDevice });
        }

        private void OnCancelHubLookupClicked(object sender, EventArgs e)
        {
        }

        private void InitCommService()
        {
            // Hooked again on every appearance, since OnDisappearing removes it; removing first keeps
            // a single subscription.
            CommFactory.MessageRecieved -= MqttService_MessageRecieved;
            CommFactory.MessageRecieved += MqttService_MessageRecieved;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CommFactory.MessageRecieved -= MqttService_MessageRecieved;
            // Removing the generated views lets OnAppearing rebuild them from scratch without
            // duplicates.
            this.deviceContainer.Children.Clear();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            InitCommService();

            _deviceModel = this.BindingContext as DeviceModel;
            // Until a device with points has appeared, DeviceCollection stays null and incoming
            // messages are ignored.
            if (_deviceModel == null || _deviceModel.Points == null)
            {
                return;
            }

            this.OnRefresh();

            // Holds just the shown device; the message handler looks up the target device in it by
            // UniqueId.
            DeviceCollection = new ObservableCollection<DeviceModel>();
            DeviceCollection.Add(_deviceModel);

            StackLayout headerStack = new StackLayout() { Orientation = StackOrientation.Vertical, Padding = new Thickness(0, 10) };
            StackLayout rowStack = new StackLayout() { Orientation = StackOrientation.Horizontal };
            Image img = new Image() { Source = ImageSource.FromFile(_deviceModel.DeviceImage), HeightRequest = 26, WidthRequest = 26, VerticalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFill };
            rowStack.Children.Add(img);
            rowStack.Children.Add(new Label() { Text = "", FontSize = 22, VerticalOptions = LayoutOptions.Center });
            // Falls back to HostName when Name is null, empty or whitespace.
            string deviceDisplayName = string.IsNullOrWhiteSpace(_deviceModel.Name) ? _deviceModel.HostName : _deviceModel.Name;
            Label lblDevName = new Label() { Text = deviceDisplayName, FontSize = 22, VerticalOptions = LayoutOptions.Center };
            rowStack.Children.Add(lblDevName);

            headerStack.Children.Add(rowStack);
            headerStack.Children.Add(new BoxView() { HeightRequest = 2, BackgroundColor = Color.Gray, HorizontalOptions = LayoutOptions.Fill });
            this.deviceContainer.Children.Add(headerStack);

            foreach (DevicePointModel model in _deviceModel.Points)
            {
                if (model == null)
                {
                    continue;
                }

                // Inactive points get no view; feedback that later activates a point only updates
                // its model, so its view is added on the next appearance.
                if (!model.IsActive)
                {
                    continue;
                }

                // Returns null for point types without a template, and those points are skipped.
                View view = GetDevicePointView(model, _deviceModel);
                if (view != null)
                {
                    this.deviceContainer.Children.Add(view);
                }
            }
        }

        /// <summary>
        /// Static and public, so updates are serialized across every instance of the page.
        /// </summary>
        public static object _lock = new object();

        private ObservableCollection<DeviceModel> DeviceCollection;
        DeviceModel _deviceModel = null;
        /// <summary>
        /// Set true only while feedback values are being copied onto a point model;
        /// OnOnOffSwitchStateChanged reads it.
        /// </summary>
        volatile bool _feedbackStates = false;
        private void MqttService_MessageRecieved(object sender, DeviceMessageBase message)
        {
            if (DeviceCollection == null)
            {
                return;
            }

            // Only these two feedback kinds are handled; every other message type is ignored.
            if (message.MessageType == DeviceMessageType.OnOffFeedback || message.MessageType == DeviceMessageType.ControllerInfoFeedback)
            {
                if (message.ClientId == null)
                {
                    return;
                }

                if (_deviceModel == null)
                {
                    return;
                }

                // Case-insensitive, so a ClientId of "ab12" is accepted for a device whose
                // UniqueId is "AB12".
                if (message.ClientId.ToUpperInvariant() != _deviceModel.UniqueId.ToUpperInvariant())
                {
                    return;
                }

                // Model changes drive the bound views, so they are applied on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    lock (_lock)
                    {
                        ManagedDeviceMessage mobileMqttMessage = message as ManagedDeviceMessage;
                        if (mobileMqttMessage == null)
                        {
                            return;
                        }

                        DeviceInfo receivedDeviceInfo = mobileMqttMessage.Device;
                        // This lookup compares UniqueId exactly, unlike the case-insensitive
                        // ClientId check above.
                        DeviceModel reqDeviceModel = DeviceCollection.FirstOrDefault(ld => { return ld.UniqueId == receivedDeviceInfo?.UniqueId; });
                        if (reqDeviceModel != null && receivedDeviceInfo != null && receivedDeviceInfo.PointInfos != null)
                        {
                            foreach (var dp in receivedDeviceInfo.PointInfos)
                            {
                                // A received point matches a local one by pin and by point type,
                                // with the enum cast to int; received points with no match are
                                // skipped.
                                DevicePointModel dpm = reqDeviceModel.Points.FirstOrDefault(ldp => { return ((ldp.Pin == dp.Pin && ldp.PointType == (int)dp.PointType)); });
                                if (dpm != null)
                                {
                                    _feedbackStates = true;
                                    // Only differing values are assigned, so unchanged properties
                                    // are not set again.
                                    if (dpm.IsActive != dp.IsActive)
                                    {
                                        dpm.IsActive = dp.IsActive;
                                    }
                                    if (dpm.State != dp.State)
                                    {
                                        dpm.State = dp.State;
                                    }

                                    if (dpm.DimmerSteps != dp.DimmerSteps)
                                    {
                                        dpm.DimmerSteps = dp.DimmerSteps;
                                    }
                                    _feedbackStates = false;
                                }
                            }
                        }
                    }
                });
            }
        }

        private View GetDevicePointView(DevicePointModel model, DeviceModel device)
        {
            DataTemplate dataTemplate = null;
            // Only relay points of a home automation controller have a template; every other
            // combination returns null.
            if (device.DeviceType == DeviceType.HomeAutomationController && model.PointType == (int)DevicePointType.Relay)
            {
                dataTemplate = this.Resources["onOffSwitchDataTemplate"] as DataTemplate;
            }

            if (dataTemplate == null)
            {
                return null;
            }

            // The template must produce a ViewCell; its inner View is used directly and bound to
            // the point model.
            ViewCell viewCell = dataTemplate.CreateContent() as ViewCell;
            if (viewCell == null || viewCell.View == null)
            {
                return null;
            }

            View retView = viewCell.View;
            retView.BindingContext = model;

            return retView;
        }

        void OnOnOffSwitchToggled(object sender, ToggledEventArgs e)
        {

        }

        async void OnButtonClicked(object sender, EventArgs e)
        {
            // The tapped control's binding context identifies the point.
            DevicePointModel devicePointModel = (sender as BindableObject).BindingContext as DevicePointModel;
            if (devicePointModel == null)
            {
                return;
            }

            // A point that is already on is left alone, so this button only switches points on.
            if (devicePointModel.State)
            {
                return;
            }

            // State is set first so the bound view updates at once; the command is then sent on a
            // worker thread and awaited.
            devicePointModel.State = !devicePointModel.State;
            await Task.Run(() =>
            {
                CommFactory.SetOnOffCommand(devicePointModel);
            });
        }

        void OnOnOffSwitchStateChanged(object sender, bool state)
        {
            bool feedbackproc = this._feedbackStates;

        }

        private void ExitApp()
        {
            // The alert service is stopped only when the platform provides one and App reports it
            // as running.
            IAlertServiceManager alertServiceObj = DependencyService.Get<IAlertServiceManager>();
            if (alertServiceObj != null)
            {
                if (App.IsAlertServiceRunning)
                {
                    alertServiceObj.StopAlertService();
                }
            }

            // Resets the connection state and replaces the whole navigation stack with the welcome
            // page.
            App.ConnectionStatus = ConnectionStatus.Unknown;
            Application.Current.MainPage = new WelcomePage();
        }
    }
}

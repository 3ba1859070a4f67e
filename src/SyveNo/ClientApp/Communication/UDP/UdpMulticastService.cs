/*
 * Joins a UDP multicast group and exchanges serialized device messages over it. Start creates the
 * socket, hooks OnUdpMessageReceived and joins the group, and sets HasStarted only when the join
 * completes; SendMessage does nothing until then. Each received datagram is deserialized and
 * raised through MessageReceived. Location-info replies addressed to this client are also saved to
 * the database on the UI thread. RequestData uses both halves: it listens on MessageReceived for a
 * message whose MessageLoopId matches the request, and gives up after three seconds.
 */
using Torbelix.Automation.Pcl.Common;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Models;
using SyveNo.ClientApp.Models;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SyveNo.ClientApp.Communication.UDP
{
    public class UdpMulticastService
    {
        private string __multicastAddress;
        private int __port;
        private UdpSocketMulticastClient socketClient;

        public event EventHandler<DeviceMessageBase> MessageReceived;

        public UdpMulticastService(string multicastAddress, int port, string clientId)
        {
            __multicastAddress = multicastAddress;
            __port = port;
            ClientId = clientId;
        }

        private void RaiseMessageReceived(DeviceMessageBase message)
        { 
            MessageReceived?.Invoke(this, message); 
        }

        public string ClientId { get; private set; }

        public bool IsAlive
        {
            // This is true as soon as the socket object exists, before the join finishes, so it
            // can be true while HasStarted is still false.
            get { return socketClient != null; }
        }

        public bool HasStarted { get; private set; }

        public async Task Start()
        {
            try
            {

                socketClient = new UdpSocketMulticastClient();
                // A TTL of 1 keeps the multicast datagrams from being forwarded past the first
                // router.
                socketClient.TTL = 1;
                socketClient.MessageReceived += this.OnUdpMessageReceived;
                await socketClient.JoinMulticastGroupAsync(__multicastAddress, __port);

                HasStarted = true;
            }
            catch (Exception)
            {
                // Any failure while creating or joining is swallowed and the socket is disposed,
                // so callers must check HasStarted instead of relying on an exception.
                this.Stop();
            }
        }

        public void Stop()
        {
            try
            {
                if (socketClient != null)
                {
                    socketClient.MessageReceived -= this.OnUdpMessageReceived;
                    socketClient.Dispose();
                    socketClient = null;
                }
            }
            catch { }
            // HasStarted is cleared even if disposing threw, since the empty catch lets control
            // fall through.
            HasStarted = false;
        }

        private void OnUdpMessageReceived(object sender, UdpSocketMessageReceivedEventArgs e)
        {
            byte[] recievedBytes = e.ByteData;
            // Empty or missing payloads, and bytes that fail to deserialize, are dropped without
            // raising anything.
            if (recievedBytes == null || recievedBytes.Length == 0) { return; }
            var message = MessageSerialisationUtility.ToDeviceMessageBase(recievedBytes);
            if (message == null) { return; }
            if (message.MessageType == DeviceMessageType.DeviceLocationInfo)
            {
                var managedMessage = message as ManagedDeviceMessage;
                if (managedMessage != null)
                {
                    var device = managedMessage.Device;
                    if (device == null) { return; }
                    // The match on the destination is trimmed and case-insensitive, so " abc "
                    // matches a ClientId of "ABC". Location info meant for another client returns
                    // here and is not raised at all.
                    if (managedMessage.DestinationId == null || managedMessage.DestinationId.Trim().ToUpperInvariant() != this.ClientId.Trim().ToUpperInvariant()) { return; }
                    // The save and the toast are marshalled to the UI thread, while the event
                    // below is raised right away on the socket's thread, so subscribers may see
                    // the message before the device is saved.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.Database.SaveDevice(device);
                        var deviceName = message.DeviceType.GetTorbelixDeviceName();
                        UserMessageHelper.ShowToast($"New Device info received: {deviceName}");
                    });
                }
            }
            // Every other message type is raised whatever its destination.
            this.RaiseMessageReceived(message);
        }

        public async Task ReStart()
        {
            this.Stop();
            await this.Start();
        }

        public async Task SendMessage(DeviceMessageBase message)
        {
            // Sending before a successful Start, or after Stop, is skipped silently.
            if (socketClient != null && HasStarted)
            {
                var bytes = MessageSerialisationUtility.ToBytes(message);
                await socketClient.SendMulticastAsync(bytes);
            }
        }

        public async Task<DeviceMessageBase> RequestData(DeviceMessageBase message)
        {
            var tSrc = new TaskCompletionSource<DeviceMessageBase>();
            EventHandler<DeviceMessageBase> handler = (s, e) => {
                // Any received message with the same MessageLoopId completes the request, and
                // TrySetResult makes every match after the first one a no-op.
                if (e.MessageLoopId == message.MessageLoopId)
                {
                    tSrc.TrySetResult(e);
                }
            };
            // The handler is attached before sending, so a reply that arrives at once is not
            // missed.
            this.MessageReceived += handler;
            await SendMessage(message);
            // If no matching message arrives within 3000 ms, the delay task wins, completed is
            // false and null is returned. The handler is removed in both cases.
            var completed = await Task.WhenAny(tSrc.Task, Task.Delay(3000)) == tSrc.Task;
            this.MessageReceived -= handler;
            return completed ? tSrc.Task.Result : null;
        }


        /// <summary>
        /// No DestinationId is set, so the request is not aimed at any one device.
        /// </summary>
        public async Task SendDeviceRegistrationRequest()
        {
            // Send registration request to the device.
            var message = new ManagedDeviceMessage()
            {
                MessageId = Guid.NewGuid().ToString(),
                MessageType = DeviceMessageType.DeviceLocationRequest,
                ClientId = ClientId
            };
            await this.SendMessage(message);
        }

        /// <summary>
        /// Send message to turn on off a relay.
        /// </summary>
        public async void SetOnOffCommand(DevicePointModel model)
        {
            var message = new ManagedDeviceMessage()
            {
                MessageId = Guid.NewGuid().ToString(),
                MessageType = DeviceMessageType.DeviceSetOnOff,
                ClientId = ClientId,
                DestinationId = model.ParentDeviceUniqueId,
                Device = new DeviceInfo
                {
                    HostName = model.DeviceName,
                    PointInfos = new List<DevicePointInfo> { new DevicePointInfo()
                    {
                        DeviceName = model.DeviceName,
                        Pin = model.Pin,
                        State = model.State,
                        IsActive = true,
                        PointType = (DevicePointType)model.PointType
                    } }
                }
            };
            await this.SendMessage(message);
        }

        /// <summary>
        /// Send Request for current status of devices in a room.
        /// </summary>
        public async void SendRoomDevicesInfoRequest(IEnumerable<DeviceModel> devices)
        {
            // One status request is sent per device, each awaited before the next, and an empty
            // sequence sends nothing.
            foreach (var device in devices)
            {
                var message = new ManagedDeviceMessage()
                {
                    ClientId = ClientId,
                    DestinationId = device.UniqueId,
                    MessageType = DeviceMessageType.DeviceCurrentStatusRequest
                };
                await this.SendMessage(message);
            }
        }


        /// <summary>
        /// Send message to restart the device.
        /// </summary>
        public async void SendDeviceRestartCommand(DeviceModel model)
        {
            // A plain DeviceMessageBase with only the target id is used, so the restart carries no
            // device payload.
            var message = new DeviceMessageBase()
            {
                MessageId = Guid.NewGuid().ToString(),
                MessageType = DeviceMessageType.DeviceReboot,
                ClientId = ClientId,
                DestinationId = model.UniqueId
            };
            await this.SendMessage(message);
        }
    }
}

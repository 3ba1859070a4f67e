/*
 * Keeps one shared local MQTT connection and one shared cloud MQTT connection for the app, and
 * routes traffic through them. StartLocalMqttAsync and StartCloudMqttAsync build a service or
 * reuse one, and throw if it is not connected afterwards. Each new service's MessageRecieved is
 * hooked, so messages from either broker come out of the single static MessageRecieved event. The
 * command methods send on every service that is currently connected, so callers need not know
 * which path is up. Stop tears both down and gives the class a fresh ClientId, which later starts
 * pass to the new services.
 */
using Torbelix.Automation.Pcl.Common;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SyveNo.ClientApp.Communication.Mqtt.Cloud;
using SyveNo.ClientApp.Communication.Mqtt.Local;
using SyveNo.ClientApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SyveNo.ClientApp.Communication.Mqtt
{
    public static class CommFactory
    {
        #region Properties

        private const string CloudMqttBroker = "broker.cloud-mqtt.example";

        /// <summary>
        /// Null until a start succeeds, and set back to null when a start throws, when the service
        /// is found disconnected, or by Stop.
        /// </summary>
        private static ILocalMqttService LocalMqttService { get; set; }

        private static ICloudMqttService CloudMqttService { get; set; }

        public static string ClientId { get; private set; }

        #endregion

        static CommFactory()
        {
            // One random id is created when the class is first used, and it is handed to every
            // service created until Stop replaces it.
            ClientId = Guid.NewGuid().ToString();
        }



        #region Public Methods

        /// <summary>
        /// Throws when no connected local service came up, so the caller can report it.
        /// </summary>
        public static async Task StartLocalMqttAsync()
        {
            // The null-conditional makes a missing service (no stored device, or a start that
            // threw) fail the same check as a service that is up but not connected.
            if ((await StartLocalMqttService())?.IsConnected != true)
            {
                throw new InvalidOperationException("Could not connect to the lock's broker.");
            }
        }

        private static async Task<IMqttServiceBase> StartLocalMqttService()
        {
            // Only the first stored device is used: its UniqueId becomes the single subscribed id
            // and its IpAddress the broker address. With no devices nothing is started and null is
            // returned.
            var devices = App.Database.GetAllDevices(true);
            if (devices == null) { return null; }
            var device = devices.FirstOrDefault();
            if (device == null) { return null; }
            return await GetLocalMqttService(new List<string>() { device.UniqueId }, device.IpAddress);
        }

        private static async Task<ILocalMqttService> GetLocalMqttService(IEnumerable<string> deviceIds, string brokerAddress)
        {
            // A disconnected instance is unhooked before it is dropped, so it can no longer
            // forward messages into the shared event.
            if (LocalMqttService != null && !LocalMqttService.IsConnected)
            {
                LocalMqttService.MessageRecieved -= LocalMqttService_MessageRecieved;
                LocalMqttService = null;
            }
            // A service that is still connected is reused as is, so the device ids and broker
            // address passed in only take effect when a new one is built.
            if (LocalMqttService == null || !LocalMqttService.IsConnected)
            {
                try
                {
                    LocalMqttService = new LocalMqttService(deviceIds, brokerAddress, ClientId);
                    await LocalMqttService.Start("", "", 1884);
                    // The handler is attached only after Start returns, so a start that throws
                    // leaves no subscription behind.
                    LocalMqttService.MessageRecieved += LocalMqttService_MessageRecieved;
                }
                catch
                {
                    // Start failures are swallowed here, and the public start method turns the
                    // resulting null into its exception.
                    LocalMqttService = null;
                }
            }
            return LocalMqttService;
        }

        private static void LocalMqttService_MessageRecieved(object sender, DeviceMessageBase e)
        {
            RaiseMessageReceived(e);
        }

        /// <summary>
        /// Throws when no connected cloud service came up, so the caller can report it.
        /// </summary>
        public static async Task StartCloudMqttAsync()
        {
            // The cloud service subscribes to every stored device id, or to none when the database
            // returns null.
            if ((await GetCloudMqttService(GetAllDevicesIds()))?.IsConnected != true)
            {
                throw new InvalidOperationException("Could not connect to the cloud broker.");
            }
        }

        private static async Task<ICloudMqttService> GetCloudMqttService(IEnumerable<string> deviceIds)
        {
            if (CloudMqttService != null && !CloudMqttService.IsConnected)
            {
                CloudMqttService.MessageRecieved -= CloudMqttService_MessageRecieved;
                // Unlike the local path, the stale cloud service is stopped before it is replaced.
                await CloudMqttService.StopAsync();
                CloudMqttService = null;
            }
            if (CloudMqttService == null || !CloudMqttService.IsConnected)
            {
                try
                {
                    CloudMqttService = new CloudMqttService(deviceIds, CloudMqttBroker, ClientId);
                    await CloudMqttService.Start("", "", 1883);
                    CloudMqttService.MessageRecieved += CloudMqttService_MessageRecieved;
                }
                catch (Exception)
                {
                    CloudMqttService = null;
                }
            }
            return CloudMqttService;
        }

        private static void CloudMqttService_MessageRecieved(object sender, DeviceMessageBase e)
        {
            RaiseMessageReceived(e);
        }

        /// <summary>
        /// Stop both Local and Cloud Mqtt Service
        /// </summary>
        public static async Task Stop()
        {
            try
            {
                // Each service is unhooked before StopAsync, so no message raised while it stops
                // reaches subscribers.
                if (CloudMqttService != null)
                {
                    CloudMqttService.MessageRecieved -= CloudMqttService_MessageRecieved;
                    await CloudMqttService.StopAsync();
                    CloudMqttService = null;
                }
                if (LocalMqttService != null)
                {
                    LocalMqttService.MessageRecieved -= LocalMqttService_MessageRecieved;
                    await LocalMqttService.StopAsync();
                    LocalMqttService = null;
                }
            }
            catch
            {
            }
            // This runs even when stopping threw, because the catch above swallows the exception,
            // so the next start registers under a new id.
            ClientId = Guid.NewGuid().ToString();
        }

        #endregion

        #region Private Methods

        private static IEnumerable<string> GetAllDevicesIds()
        {
            var devices = App.Database.GetAllDevices(true);
            // ToList takes the ids at call time, so later database changes do not alter the list
            // handed to the service.
            if (devices != null) { return devices.Select(d => d.UniqueId).ToList(); }
            return Enumerable.Empty<string>();
        }

        #endregion


        #region Public Event Handlers and Methods


        /// <summary>
        /// Event received when a message is recieved from the server.
        /// </summary>
        public static event EventHandler<DeviceMessageBase> MessageRecieved;

        private static void RaiseMessageReceived(DeviceMessageBase message)
        {
            // The sender is null because the event is static, so subscribers get only the message.
            MessageRecieved?.Invoke(null, message);
        }

        /// <summary>
        /// Send message to turn on off a relay.
        /// </summary>
        public static void SetOnOffCommand(DevicePointModel model)
        {
            // The command goes out once on each connected service: with both up it is sent twice,
            // and with neither up it is dropped without error.
            if (LocalMqttService != null && LocalMqttService.IsConnected)
            {
                LocalMqttService.SetOnOffCommand(model);
            }
            if (CloudMqttService != null && CloudMqttService.IsConnected)
            {
                CloudMqttService.SetOnOffCommand(model);
            }
        }

        /// <summary>
        /// Sends request to retrieve information on devices
        /// </summary>
        public static void SendRoomDevicesInfoRequest(IEnumerable<DeviceModel> devices)
        {
            if (LocalMqttService != null && LocalMqttService.IsConnected)
            {
                LocalMqttService.SendRoomDevicesInfoRequest(devices);
            }
            if (CloudMqttService != null && CloudMqttService.IsConnected)
            {
                CloudMqttService.SendRoomDevicesInfoRequest(devices);
            }
        }

        /// <summary>
        /// Sends a device registration request over the local connection.
        /// </summary>
        public static void SendDeviceRegistrationRequest()
        {
            // Registration goes only over the local connection, and with no connected local
            // service nothing happens.
            if (LocalMqttService != null && LocalMqttService.IsConnected)
            {
                LocalMqttService.SendDeviceRegistrationRequest();
            }
        }

        /// <summary>
        /// Send message to restart the device.
        /// </summary>
        public static void SendDeviceRestartCommand(DeviceModel deviceModel)
        {
            if (LocalMqttService != null && LocalMqttService.IsConnected)
            {
                LocalMqttService.SendDeviceRestartCommand(deviceModel);
            }
            if (CloudMqttService != null && CloudMqttService.IsConnected)
            {
                CloudMqttService.SendDeviceRestartCommand(deviceModel);
            }
        }

        #endregion

    }
}

/*
 * Declares an MQTT client service. It starts and stops a broker connection, raises MessageRecieved
 * for incoming device messages, publishes raw messages, and sends typed device and hub requests.
 */
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using SyveNo.ClientApp.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyveNo.ClientApp.Communication.Mqtt
{
    public interface IMqttServiceBase
    {
        event EventHandler<DeviceMessageBase> MessageRecieved;        
        void PublishMessage(string topic, DeviceMessageBase message);
        Task Start();
        /// <summary>
        /// Port 1883 is the standard unencrypted MQTT port.
        /// </summary>
        Task Start(string userName, string password, int port = 1883);
        Task StopAsync();
        bool IsConnected { get; }
        void SendDeviceRegistrationRequest();
        void SendRoomDevicesInfoRequest(IEnumerable<DeviceModel> devices);
        void SetOnOffCommand(DevicePointModel model);
        void SendHubInfoRequest();
        void SendDeviceRestartCommand(DeviceModel deviceModel);
        string BrokerAddress { get; }
    }
}

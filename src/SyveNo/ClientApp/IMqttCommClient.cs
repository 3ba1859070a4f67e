/*
 * Declares an MQTT client with an Id. It connects to a broker named per call, with or without
 * credentials, in sync and async forms that report success as a bool. It publishes device
 * messages, subscribes and unsubscribes by topic arrays, and lets callers hook and unhook message
 * and connection-closed callbacks.
 */
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using System;
using System.Threading.Tasks;
using Torbelix.Automation.Pcl.Common.Communication.Mqtt;

namespace SyveNo.ClientApp
{
    public interface IMqttCommClient
    {
        string Id { get; }

        bool Start(string brokerAddress);

        bool Start(string brokerAddress, string userName, string password);

        Task<bool> StartAsync(string brokerAddress);

        Task<bool> StartAsync(string brokerAddress, string userName, string password);

        bool Stop();

        Task<bool> StopAsync();

        void PublishMessage(string topic, DeviceMessageBase message);

        /// <summary>
        /// This overload hooks only the connection-closed callback, with no message callback.
        /// </summary>
        void HookActions(Action onConnectionClosed);

        void HookActions(Action<DeviceMessageBase> onMessageRecived, Action onConnectionClosed);

        void UnhookActions();

        void SubscribeForMessages(string[] topics);

        void UnsubscribeForMessages(string[] topics);

        bool IsConnected { get; }
    }
}

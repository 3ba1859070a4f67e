/*
 * Implements the message-client interface without opening any connection. Every start and stop
 * variant, sync or async, returns true whatever its arguments, and IsConnected always reports
 * true. Publishing, hooking callbacks and topic subscriptions do nothing. The only state is Id, a
 * new GUID string created in the constructor, so each instance gets its own value.
 */
using System.Threading.Tasks;
using Torbelix.Automation.Pcl.Common.Communication.Messages;

namespace SyveNo.ClientApp.Droid
{
    public class MqttCommClientService : IMqttCommClient
    {

        public MqttCommClientService()
        {
            Id = System.Guid.NewGuid().ToString();
        }

        public string Id
        {
            get;
            private set;
        }
   

        public bool Start(string brokerAddress)
        {
            return true;
        }

        public bool Start(string brokerAddress, string userName, string password)
        {
            return true;
        }
        
        /// <summary>
        /// These methods are marked async but contain no await, so each one runs synchronously and
        /// returns an already completed task that holds true.
        /// </summary>
        public async Task<bool> StartAsync(string brokerAddress)
        {
            return true;
        }

        public async Task<bool> StartAsync(string brokerAddress, string userName, string password)
        {
            return true;
        }

        public bool Stop()
        {
            return true;
        }

        public async Task<bool> StopAsync()
        {
            return true;
        }

        public void PublishMessage(string topic, DeviceMessageBase message)
        {
        }

        public void HookActions(System.Action onConnectionClosed)
        {

        }

        public void HookActions(System.Action<DeviceMessageBase> onMessageRecived, System.Action onConnectionClosed)
        {
        }

        public void UnhookActions()
        {
        }

        public void SubscribeForMessages(string[] topics)
        {
        }

        public void UnsubscribeForMessages(string[] topics)
        {
        }
        
        public bool IsConnected
        {
            get { return true; }
        }
    }
}

/*
 * Wraps an MQTTnet client that talks to one broker and turns its traffic into device messages.
 * Start opens a clean-session connection, subscribes to the Command topic of each id given to the
 * constructor, and raises MessageRecieved for each payload that decodes. The send methods stamp a
 * message with the stored client id and publish it to each id's HubCommand topic through
 * PublishMessage, which drops sends while no client is connected. StopAsync detaches the handler,
 * unsubscribes and disconnects. The client field is the state all members share.
 */
using Torbelix.Automation.Pcl.Common.Communication.Mqtt;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Models;
using MQTTnet;
using MQTTnet.Packets;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using SyveNo.ClientApp.Models;

namespace SyveNo.ClientApp.Communication.Mqtt
{
    public class MqttNetClientService: IMqttServiceBase
    {
        #region constructors

        /// <summary>
        /// Only stores settings; no connection exists until Start, so IsConnected stays false until
        /// then.
        /// </summary>
        public MqttNetClientService(IEnumerable<string> lockDeviceIds,string brokerAddress, string clientId)
        {
            __lockDeviceIds = lockDeviceIds;
            BrokerAddress = brokerAddress;
            __clientId = clientId;
        }
        #endregion

        #region internal
        /// <summary>
        /// These ids name both the Command topics subscribed to and the HubCommand topics published
        /// to. When the list is null, subscribing and most sends do nothing.
        /// </summary>
        private readonly IEnumerable<string> __lockDeviceIds;
        #endregion

        #region properties
        public string BrokerAddress { get; private set; }

        public bool IsConnected
        {
            // Returns false before Start, after StopAsync has cleared the client, and whenever
            // MQTTnet reports the link as down.
            get { return mqttClient != null && mqttClient.IsConnected; }
        }
        #endregion

        #region fields
        /// <summary>
        /// Each Start replaces this with a new client, and a successful StopAsync sets it to null.
        /// </summary>
        private IMqttClient mqttClient;
        /// <summary>
        /// This value goes into the ClientId of each outgoing message. The MQTT session itself uses
        /// a fresh GUID on every Start.
        /// </summary>
        private string __clientId;
        #endregion

        #region event handlers

        public event EventHandler<DeviceMessageBase> MessageRecieved;

        #endregion
        
        #region methods

        public async Task Start()
        {
            // Connects on the default port without credentials, because an empty user name skips
            // the credentials step.
            await Start(string.Empty, string.Empty,1883);
        }

        public async Task Start(string userName, string password, int port = 1883)
        {
            // With CleanSession the broker keeps no subscriptions between sessions, which is why
            // every successful connect subscribes again.
            var mqttClientOptions = new MqttClientOptions
            {
                ClientId = Guid.NewGuid().ToString(),
                CleanSession = true,
                ChannelOptions = new MqttClientTcpOptions
                {
                    RemoteEndpoint = new DnsEndPoint(BrokerAddress, port)
                }                
            };
            if (!string.IsNullOrEmpty(userName))
            {
                // The password is UTF-8 encoded into bytes; a null password becomes an empty
                // array.
                mqttClientOptions.Credentials = new MqttClientCredentials(userName, Encoding.UTF8.GetBytes(password ?? string.Empty));
            }
            var factory = new MqttClientFactory();
            mqttClient = factory.CreateMqttClient();
            // Exceptions from the connect attempt reach the caller, and in that case nothing is
            // subscribed or hooked.
            await mqttClient.ConnectAsync(mqttClientOptions);
            if (mqttClient.IsConnected)
            {
                // The handler is attached while the subscriptions are in flight, so no message that
                // follows them is missed; awaited after, so a failed subscription reaches the caller.
                var subscribing = SubcribeForMessages();                
                mqttClient.ApplicationMessageReceivedAsync += OnMqttMessageReceived;                           
                await subscribing;
            }                        
        }

        private Task OnMqttMessageReceived(MqttApplicationMessageReceivedEventArgs e)
        {
            if (e == null || e.ApplicationMessage == null)
            { return Task.CompletedTask; }

            // The payload sequence is copied to an array before decoding. If the decoder returns
            // null, the message is dropped.
            var rxMessage = MessageSerialisationUtility.ToDeviceMessageBase(e.ApplicationMessage.Payload.ToArray());
            if (rxMessage == null)
            { return Task.CompletedTask; }

            // Subscribers run synchronously inside this handler, before the completed task is
            // returned.
            RaiseMessageRecieved(rxMessage);            
            return Task.CompletedTask;
        }
                private void RaiseMessageRecieved(DeviceMessageBase message)
        {
            // The null-conditional call means a message with no subscriber is simply discarded.
            MessageRecieved?.Invoke(this, message);
        }

        /// <summary>
        /// The handler is detached before unsubscribing so no message is raised during teardown;
        /// then the client disconnects. Any exception here is swallowed.
        /// </summary>
        public async Task StopAsync()
        {
            try
            {
                // When there is no client there is nothing to stop, so a repeated call returns
                // quietly.
                if (mqttClient != null)
                {
                    mqttClient.ApplicationMessageReceivedAsync -= OnMqttMessageReceived;   
                    await UnsubcribeForMessages();
                    await mqttClient.DisconnectAsync();
                    // This is reached only when both the unsubscribe and the disconnect succeed;
                    // if either throws, the client stays referenced.
                    mqttClient = null;
                }
            }
            catch (Exception)
            { }
            
        }

        private void MqttClient_Disconnected(object sender, MqttClientDisconnectedEventArgs e)
        {
            
        }

        /// <summary>
        /// Virtual, so a derived service can change which topics it subscribes to. It subscribes
        /// one id at a time at QoS 0. An exception on any id ends the loop, leaving the later ids
        /// unsubscribed, and propagates out of Start.
        /// </summary>
        protected virtual async Task SubcribeForMessages()
        {
            if (mqttClient == null || !mqttClient.IsConnected)
            { return; }
            
            //subscribe to hostdevice commands
            if(__lockDeviceIds ==null ) { return;  }
            foreach(var id in __lockDeviceIds)
            {
                await mqttClient.SubscribeAsync(new MqttClientSubscribeOptions { TopicFilters = new List<MqttTopicFilter> {
                    new MqttTopicFilter { Topic = MqttTopics.ToMqttTopic(MqttTopicType.Command, id), QualityOfServiceLevel = MqttQualityOfServiceLevel.AtMostOnce } } });
            }
            
        }

        /// <summary>
        /// Issues one unsubscribe per id, mirroring the subscriptions. It is skipped when already
        /// disconnected, since a clean session's subscriptions are discarded by the broker anyway.
        /// </summary>
        protected virtual async Task UnsubcribeForMessages()
        {
            if (mqttClient == null || !mqttClient.IsConnected)
            { return; }

            //unsubscribe to hostdevice commands
            if (__lockDeviceIds == null) { return; }
            foreach (var id in __lockDeviceIds)
            {
                await mqttClient.UnsubscribeAsync(new MqttClientUnsubscribeOptions { TopicFilters = new List<string>
                { MqttTopics.ToMqttTopic(MqttTopicType.Command, id) } });
            }
        }
        /// <summary>
        /// Silently does nothing when there is no connected client or the send fails; the send is
        /// not awaited by callers.
        /// </summary>
        public async void PublishMessage(string topic,DeviceMessageBase message)
        {
            if (mqttClient == null || !mqttClient.IsConnected)
            { return; }

            try
            {
                // QoS 0 gets no broker acknowledgement, so a delivered message and a lost one look
                // the same here.
                await mqttClient.PublishAsync(new MqttApplicationMessage()
                    { Topic = topic,
                    Payload = new ReadOnlySequence<byte>(MessageSerialisationUtility.ToBytes(message)),
                    QualityOfServiceLevel = MqttQualityOfServiceLevel.AtMostOnce
                });        
            }
            catch (Exception)
            { }
        }
        #endregion

        #region messages

        public void SetOnOffCommand(DevicePointModel model)
        {
            // Builds a SetPoint message addressed to the device's parent, carrying one point with
            // its pin and state. PointType is cast to the protocol enum, so both enums must share
            // numeric values.
            var mngdMsg = new ManagedDeviceMessage
            {
                MessageId = Guid.NewGuid().ToString(),
                MessageType = DeviceMessageType.SetPoint,
                ClientId = __clientId,
                DestinationId = model.ParentDeviceUniqueId,
                Device = new DeviceInfo
                {
                    HostName = model.DeviceName,
                    PointInfos = new List<DevicePointInfo>
                    {
                        new DevicePointInfo
                        {
                            DeviceName = model.DeviceName,
                            Pin = model.Pin,
                            State = model.State,
                            IsActive = true, //by default
                            PointType = (DevicePointType) model.PointType                            
                        }
                    }
                }
            };

            // The same message instance, with a single MessageId, goes to each id's HubCommand
            // topic. With two ids, for example, two copies with the same MessageId are published.
            foreach(string id in __lockDeviceIds)
            {
                PublishMessage(MqttTopics.ToMqttTopic(MqttTopicType.HubCommand, id), mngdMsg);
            }
        }

        public void SendDeviceRegistrationRequest()
        {
            // Carries only identity and type, with no DestinationId and no device payload.
            var regMessage = new ManagedDeviceMessage
            {
                MessageId = Guid.NewGuid().ToString(),
                MessageType = DeviceMessageType.ManagedDevice,
                ClientId = __clientId,
            };

            if (__lockDeviceIds == null) { return; }
            foreach (string id in __lockDeviceIds)
            {
                PublishMessage(MqttTopics.ToMqttTopic(MqttTopicType.HubCommand, id), regMessage);
            }

        }

        public void SendRoomDevicesInfoRequest(IEnumerable<DeviceModel> devices)
        {
            // Builds one message per device, each without a MessageId, and sends it to every id: 3
            // devices and 2 ids give 6 publishes. A null id list returns during the first device,
            // so nothing is sent.
            foreach (var device in devices)
            {
                var roomMngDevMessage = new ManagedDeviceMessage
                {
                    ClientId = __clientId,
                    DestinationId = device.UniqueId,
                    MessageType = DeviceMessageType.DeviceManagedStatus
                };

                if (__lockDeviceIds == null) { return; }
                foreach (string id in __lockDeviceIds)
                {
                    PublishMessage(MqttTopics.ToMqttTopic(MqttTopicType.HubCommand, id), roomMngDevMessage);
                }
            }         
            
        }

        public void SendHubInfoRequest()
        {
            // A bare DeviceMessageBase with no destination, published to each id's HubCommand
            // topic.
            var hubInfoMessage = new DeviceMessageBase
            {
                MessageId = Guid.NewGuid().ToString(),
                MessageType = DeviceMessageType.HubInfo,
                ClientId = __clientId
            };

            if (__lockDeviceIds == null) { return; }
            foreach (string id in __lockDeviceIds)
            {
                PublishMessage(MqttTopics.ToMqttTopic(MqttTopicType.HubCommand, id), hubInfoMessage);
            }
        }

        public void SendDeviceRestartCommand(DeviceModel deviceModel)
        {
            // The device is targeted by its UniqueId; the ids only select the HubCommand topics
            // the command is published on.
            var deviceRestartCmd = new DeviceMessageBase
            {
                MessageId = Guid.NewGuid().ToString(),
                MessageType = DeviceMessageType.RestartCommand,
                ClientId = __clientId,
                DestinationId = deviceModel.UniqueId
            };

            if (__lockDeviceIds == null) { return; }
            foreach (string id in __lockDeviceIds)
            {
                PublishMessage(MqttTopics.ToMqttTopic(MqttTopicType.HubCommand, id), deviceRestartCmd);
            }
        }

        #endregion
    }
}

/*
 * A subclass of MqttNetClientService that adds no behavior of its own. Its constructor passes the
 * hub ids straight to the base, which builds its subscribe and publish topics from them.
 */
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Communication.Mqtt;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SyveNo.ClientApp.Communication.Mqtt.Cloud
{
    internal class CloudMqttService : MqttNetClientService, ICloudMqttService
    {
        public CloudMqttService(IEnumerable<string> hubId, string mqttBrokerAddress,string clientId)
            : base(hubId,mqttBrokerAddress,clientId) { }
    }
}

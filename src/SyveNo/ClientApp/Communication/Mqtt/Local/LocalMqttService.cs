/*
 * A subclass of MqttNetClientService with no behavior of its own. Its constructor hands the lock
 * device ids, broker address and client id straight to the base, which builds its topics from
 * those ids.
 */
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Communication.Mqtt;
using Torbelix.Automation.Pcl.Common.Models;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SyveNo.ClientApp.Communication.Mqtt.Local
{
    internal class LocalMqttService : MqttNetClientService, ILocalMqttService
    {
        public LocalMqttService(IEnumerable<string> lockDeviceIds, string mqttBrokerAddress,string clientId) :
            base(lockDeviceIds, mqttBrokerAddress,clientId) { }
    }
}

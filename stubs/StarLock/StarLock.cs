// Stand-in for the lock device (HTTP, SSDP and its own MQTT broker) and for the cloud MQTT broker, on 127.0.0.1 only.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Server;
using Newtonsoft.Json;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Communication.Mqtt;
using Torbelix.Automation.Pcl.Common.Models;

namespace StarLock
{
    /// <summary>
    /// One room controller with two relays. HTTP on port 80 (getinfo, validatechipid, description.xml), SSDP on
    /// UDP 1900, its own broker on 1884 and the cloud broker on 1883.
    /// </summary>
    public class Lock
    {
        private const string Address = "127.0.0.1";
        private readonly List<string> __commands = new List<string>();
        private HttpListener __http;
        private UdpClient __ssdp;
        private MqttServer __localBroker;
        private MqttServer __cloudBroker;
        private int __alertId;

        public Lock(string uniqueId, string serialNumber, bool isInApMode)
        {
            Info = new DeviceInfo
            {
                HostName = Address,
                LocalIp = Address,
                DeviceType = DeviceType.RoomController,
                UniqueId = uniqueId,
                SerialNumber = serialNumber,
                IsInApMode = isInApMode,
                PointInfos = new List<DevicePointInfo>
                {
                    new DevicePointInfo { DeviceName = "Relay 1", Pin = 1, IsActive = true, PointType = DevicePointType.Relay },
                    new DevicePointInfo { DeviceName = "Relay 2", Pin = 2, IsActive = true, PointType = DevicePointType.Relay }
                }
            };
        }

        public DeviceInfo Info { get; }

        public IReadOnlyList<string> Commands
        {
            get { lock (__commands) return __commands.ToList(); }
        }

        public bool RelayState(int pin) => Info.PointInfos.Single(p => p.Pin == pin).State;

        public async Task StartAsync()
        {
            __http = new HttpListener();
            __http.Prefixes.Add($"http://{Address}:80/");
            __http.Start();
            _ = ServeHttp();
            __ssdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1900));
            _ = ServeSsdp();
            __localBroker = await StartBroker(1884);
            __cloudBroker = await StartBroker(1883);
        }

        public async Task StopAsync()
        {
            __http.Close();
            __ssdp.Dispose();
            await StopBrokerAsync(cloud: false);
            await StopBrokerAsync(cloud: true);
        }

        public async Task StopBrokerAsync(bool cloud)
        {
            var broker = cloud ? __cloudBroker : __localBroker;
            if (broker != null && broker.IsStarted)
            {
                await broker.StopAsync();
            }
        }

        public async Task<int> ClientCountAsync(bool cloud) => (await (cloud ? __cloudBroker : __localBroker).GetClientsAsync()).Count;

        /// <summary>
        /// Publishes an alert on the lock's command topic on both brokers.
        /// </summary>
        public async Task SendAlertAsync(string text, DeviceMessageType type = DeviceMessageType.DeviceAlert)
        {
            var alert = new EspDeviceAlertMessage
            {
                MessageId = Guid.NewGuid().ToString(),
                MessageType = type,
                ClientId = Info.UniqueId,
                DeviceType = Info.DeviceType,
                AlertId = ++__alertId,
                AlertMessage = text
            };
            foreach (var broker in new[] { __localBroker, __cloudBroker }.Where(b => b.IsStarted))
            {
                await Publish(broker, alert);
            }
        }

        private void Log(string line)
        {
            lock (__commands) __commands.Add(line);
            Console.WriteLine("lock: " + line);
        }

        private async Task ServeHttp()
        {
            while (__http.IsListening)
            {
                HttpListenerContext context;
                try { context = await __http.GetContextAsync(); }
                catch (Exception) { return; }
                var path = context.Request.Url.AbsolutePath;
                string body;
                if (path == "/getinfo")
                    body = JsonConvert.SerializeObject(InfoMessage(DeviceMessageType.ManagedDevice));
                else if (path == "/validatechipid")
                    body = (context.Request.QueryString["serialnum"] == Info.SerialNumber).ToString().ToLowerInvariant();
                else if (path == "/description.xml")
                    body = "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><device>"
                        + $"<deviceType>urn:schemas-upnp-org:device:STARLOCK:1</deviceType><serialNumber>{Info.SerialNumber}</serialNumber>"
                        + $"<UDN>uuid:{Info.UniqueId}</UDN></device></root>";
                else
                {
                    context.Response.StatusCode = 404;
                    body = string.Empty;
                }
                Log($"http {path}{context.Request.Url.Query}");
                var bytes = Encoding.UTF8.GetBytes(body);
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }

        private async Task ServeSsdp()
        {
            while (true)
            {
                UdpReceiveResult request;
                try { request = await __ssdp.ReceiveAsync(); }
                catch (Exception) { return; }
                var text = Encoding.ASCII.GetString(request.Buffer);
                if (!text.StartsWith("M-SEARCH") || !(text.Contains("ST: ssdp:all") || text.Contains("ST: STARLOCK")))
                    continue;
                Log("ssdp M-SEARCH");
                var answer = $"HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nST: STARLOCK\r\nUSN: uuid:{Info.UniqueId}::STARLOCK\r\n"
                    + $"LOCATION: http://{Address}/description.xml\r\n\r\n";
                await __ssdp.SendAsync(Encoding.ASCII.GetBytes(answer), request.RemoteEndPoint);
            }
        }

        private async Task<MqttServer> StartBroker(int port)
        {
            var options = new MqttServerOptionsBuilder().WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(port).Build();
            var broker = new MqttServerFactory().CreateMqttServer(options);
            broker.InterceptingPublishAsync += e => OnPublish(broker, port, e);
            await broker.StartAsync();
            return broker;
        }

        /// <summary>
        /// Commands come on the hub command topic of the lock's id; answers go out on its command topic.
        /// </summary>
        private async Task OnPublish(MqttServer broker, int port, InterceptingPublishEventArgs e)
        {
            if (e.ApplicationMessage.Topic != MqttTopics.ToMqttTopic(MqttTopicType.HubCommand, Info.UniqueId))
                return;
            var message = MessageSerialisationUtility.ToDeviceMessageBase(e.ApplicationMessage.Payload.ToArray());
            if (message == null)
                return;
            Log($"mqtt {port} {message.MessageType}" + ((message as ManagedDeviceMessage)?.Device?.PointInfos is List<DevicePointInfo> points
                ? " " + string.Join(", ", points.Select(p => $"pin {p.Pin} {(p.State ? "on" : "off")}")) : ""));
            switch (message.MessageType)
            {
                case DeviceMessageType.SetPoint:
                    foreach (var point in ((ManagedDeviceMessage)message).Device?.PointInfos ?? new List<DevicePointInfo>())
                    {
                        var relay = Info.PointInfos.FirstOrDefault(p => p.Pin == point.Pin && p.PointType == point.PointType);
                        if (relay != null)
                            relay.State = point.State;
                    }
                    await Publish(broker, InfoMessage(DeviceMessageType.OnOffFeedback));
                    break;
                case DeviceMessageType.DeviceManagedStatus:
                    await Publish(broker, InfoMessage(DeviceMessageType.ControllerInfoFeedback));
                    break;
                case DeviceMessageType.RestartCommand:
                    Info.PointInfos.ForEach(p => p.State = false);
                    break;
            }
        }

        private ManagedDeviceMessage InfoMessage(DeviceMessageType type)
        {
            return new ManagedDeviceMessage { MessageId = Guid.NewGuid().ToString(), MessageType = type, ClientId = Info.UniqueId, DeviceType = Info.DeviceType, Device = Info };
        }

        private async Task Publish(MqttServer broker, DeviceMessageBase message)
        {
            var payload = new MqttApplicationMessageBuilder().WithTopic(MqttTopics.ToMqttTopic(MqttTopicType.Command, Info.UniqueId))
                .WithPayload(MessageSerialisationUtility.ToBytes(message)).Build();
            await broker.InjectApplicationMessage(new InjectedMqttApplicationMessage(payload) { SenderClientId = Info.UniqueId });
        }
    }
}

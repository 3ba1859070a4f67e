using System.Collections.Generic;
using System.Linq;
using Android.Host;
using MQTTnet;
using SyveNo.ClientApp;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Communication.Mqtt;
using Torbelix.Automation.Pcl.Common.Models;
using Xunit;
using static SyveNo.Tests.Harness;

namespace SyveNo.Tests
{
    /// <summary>
    /// The dashboard and the room controller driving the lock's relays.
    /// </summary>
    public class DashboardTests
    {
        /// <summary>
        /// Runs once per connection; the expected commands show the cloud broker on port 1883 and
        /// the local one on 1884.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RoomControllerDrivesTheRelaysAndShowsTheirState(bool cloud)
        {
            Start(storedLock: true);
            Screen.Tap(cloud ? "Connect over Cloud" : "Connect over WiFi");
            Until("row: Room Controller - 127.0.0.1");
            Screen.Select("Room Controller");
            Until("State False");
            // The page asks the lock for its status when it opens; LockGot looks only at commands
            // received since Start.
            LockGot("DeviceManagedStatus");
            Settle(0.5);

            // A user's taps come one after the other, each answered before the next.
            var broker = cloud ? "mqtt 1883" : "mqtt 1884";
            // Nth gives the number the screen shows for the first (On) button; the new state is
            // checked at once, without a wait.
            Screen.Tap(Nth("(On)", 1));
            Assert.Contains("Pin 1\n    State True", Screen.Look());
            LockGot(broker + " SetPoint pin 1 on");
            Settle(0.5);
            Screen.Tap(Nth("(On)", 2));
            LockGot(broker + " SetPoint pin 2 on");
            Settle(0.5);
            Assert.DoesNotContain("State False", Screen.Look());
            Assert.True(Lock.RelayState(1) && Lock.RelayState(2));

            // The lock's answer to the refresh brings a change made at the lock.
            Lock.Info.PointInfos.ForEach(p => p.State = false);
            Screen.Tap("refresh");
            Until("State False");
        }

        [Fact]
        public void OnlyTheControllersOwnFeedbackReachesIt()
        {
            Start(storedLock: true);
            ConnectOverWifi();
            Screen.Select("Room Controller");
            Until("State False");

            // Feedback for pin 1 under client id "OTHER"; after a second the page must still show
            // no relay as on.
            Publish(new ManagedDeviceMessage { MessageType = DeviceMessageType.OnOffFeedback, ClientId = "OTHER", Device = new DeviceInfo { UniqueId = LockId, PointInfos = new List<DevicePointInfo> { new DevicePointInfo { Pin = 1, State = true, IsActive = true } } } });
            Settle();
            Assert.DoesNotContain("State True", Screen.Look());

            // Opened again, the page still gets the feedback.
            Screen.Back();
            Screen.Select("Room Controller");
            // The change is made at the lock, so only the answer to the refresh can show it.
            Lock.Info.PointInfos[0].State = true;
            Screen.Tap("refresh");
            Until("State True");
        }

        [Fact]
        public void OtherDevicesOpenNothing()
        {
            Start(storedLock: true);
            SaveDoorLock();
            ConnectOverWifi();
            // Selecting the door lock row must leave the dashboard in place.
            Screen.Select("Door Lock");
            Settle(0.5);
            Assert.Contains("== Dashboard ==", Screen.Look());
        }

        /// <summary>
        /// Publishes on the lock's command topic on its own broker, as another sender.
        /// </summary>
        internal static void Publish(DeviceMessageBase message) => Publish(MessageSerialisationUtility.ToBytes(message));

        /// <summary>
        /// Opens a new client for each call and disposes it; both Wait calls block until connect
        /// and publish are done.
        /// </summary>
        internal static void Publish(byte[] payload)
        {
            using var client = new MqttClientFactory().CreateMqttClient();
            client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1884).Build()).Wait();
            client.PublishBinaryAsync(MqttTopics.ToMqttTopic(MqttTopicType.Command, LockId), payload).Wait();
        }
    }
}

/*
 * Round-trips messages through MessageSerialisationUtility and checks that each comes back as its
 * own class with its fields, while bytes that form no message give null.
 */
using System.Text;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Models;
using Xunit;

namespace SyveNo.Tests
{
    public class MessageSerialisationTests
    {
        [Fact]
        public void EachMessageClassComesBackAsItself()
        {
            var managed = new ManagedDeviceMessage { MessageType = DeviceMessageType.OnOffFeedback, ClientId = "LOCK1", Device = new DeviceInfo { UniqueId = "LOCK1" } };
            var alert = new EspDeviceAlertMessage { MessageType = DeviceMessageType.AlertMessage, AlertId = 7, AlertMessage = "Door open" };
            // This message carries no Device, which the check below relies on.
            var status = new ManagedDeviceMessage { MessageType = DeviceMessageType.DeviceManagedStatus, DestinationId = "LOCK1" };

            var managedBack = Assert.IsType<ManagedDeviceMessage>(MessageSerialisationUtility.ToDeviceMessageBase(MessageSerialisationUtility.ToBytes(managed)));
            Assert.Equal("LOCK1", managedBack.Device.UniqueId);
            var alertBack = Assert.IsType<EspDeviceAlertMessage>(MessageSerialisationUtility.ToDeviceMessageBase(MessageSerialisationUtility.ToBytes(alert)));
            // The tuple compares both alert fields in one assert.
            Assert.Equal((7, "Door open"), (alertBack.AlertId, alertBack.AlertMessage));
            // A managed message without a device carries nothing more than its base.
            var statusBack = Assert.IsType<DeviceMessageBase>(MessageSerialisationUtility.ToDeviceMessageBase(MessageSerialisationUtility.ToBytes(status)));
            Assert.Equal((DeviceMessageType.DeviceManagedStatus, "LOCK1"), (statusBack.MessageType, statusBack.DestinationId));
        }

        /// <summary>
        /// Plain text, a JSON array and an object holding only Device: none of them may parse to a
        /// message.
        /// </summary>
        [Theory]
        [InlineData("hello")]
        [InlineData("[1,2]")]
        [InlineData("{\"Device\":{}}")]
        public void BytesThatAreNoMessageGiveNull(string text)
        {
            Assert.Null(MessageSerialisationUtility.ToDeviceMessageBase(Encoding.UTF8.GetBytes(text)));
        }
    }
}

/*
 * Message classes that MessageSerialisationUtility sends as JSON. DeviceMessageBase holds the
 * shared fields. Reading yields EspDeviceAlertMessage for the two alert types and
 * ManagedDeviceMessage when a Device is present.
 */
using Torbelix.Automation.Pcl.Common.Models;

namespace Torbelix.Automation.Pcl.Common.Communication.Messages
{
    /// <summary>
    /// Members have the implicit values 0 to 13, which Json.NET writes as numbers by default, so
    /// inserting or reordering members changes what messages mean.
    /// </summary>
    public enum DeviceMessageType
    {
        SetPoint,
        ManagedDevice,
        DeviceManagedStatus,
        HubInfo,
        RestartCommand,
        DeviceAlert,
        AlertMessage,
        OnOffFeedback,
        ControllerInfoFeedback,
        DeviceLocationInfo,
        DeviceLocationRequest,
        DeviceSetOnOff,
        DeviceCurrentStatusRequest,
        DeviceReboot
    }

    public class DeviceMessageBase
    {
        public string MessageId { get; set; }
        public DeviceMessageType MessageType { get; set; }
        public string ClientId { get; set; }
        public string DestinationId { get; set; }
        public DeviceType DeviceType { get; set; }
        public string MessageLoopId { get; set; }
    }

    public class ManagedDeviceMessage : DeviceMessageBase
    {
        public DeviceInfo Device { get; set; }
    }

    public class EspDeviceAlertMessage : DeviceMessageBase
    {
        public int AlertId { get; set; }
        public string AlertMessage { get; set; }
    }
}

using System.Text.RegularExpressions;
using Torbelix.Automation.Pcl.Common.Models;

namespace Torbelix.Automation.Pcl.Common
{
    /// <summary>
    /// Readable names and descriptions of the device and point types.
    /// </summary>
    public static class TorbelixNames
    {
        public static string GetTorbelixDeviceName(this DeviceType deviceType)
        {
            // RoomController and HomeAutomationController share one value, so it is named here.
            return deviceType == DeviceType.RoomController ? "Room Controller" : Readable(deviceType.ToString());
        }

        public static string GetTorbelixDeviceName(this DevicePointType pointType)
        {
            return Readable(pointType.ToString());
        }

        public static string GetTorbelixDescription(this DeviceType deviceType)
        {
            return $"Star {deviceType.GetTorbelixDeviceName()} device";
        }

        private static string Readable(string name)
        {
            // "SmartBoardTouch" reads "Smart Board Touch", "Dimmer0_10" reads "Dimmer 0-10".
            return Regex.Replace(name, "(?<=[a-z])(?=[A-Z0-9])", " ").Replace('_', '-');
        }
    }
}

/*
 * Plain data for a device and its points, carried inside ManagedDeviceMessage and so written and
 * read as JSON. PointInfos starts as null rather than an empty list, so readers must check it
 * before use.
 */
using System.Collections.Generic;

namespace Torbelix.Automation.Pcl.Common.Models
{
    public class DeviceInfo
    {
        public string HostName { get; set; }
        public string LocalIp { get; set; }
        public DeviceType DeviceType { get; set; }
        public string UniqueId { get; set; }
        public bool IsInApMode { get; set; }
        public string SerialNumber { get; set; }
        public List<DevicePointInfo> PointInfos { get; set; }
    }

    public class DevicePointInfo
    {
        public string DeviceName { get; set; }
        public int Pin { get; set; }
        public bool State { get; set; }
        public bool IsActive { get; set; }
        public DevicePointType PointType { get; set; }
        public int DimmerSteps { get; set; }
    }
}

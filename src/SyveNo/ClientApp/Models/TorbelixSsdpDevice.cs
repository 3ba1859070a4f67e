/*
 * Plain data holder for a device's type, IP address, unique id and IsApMode flag.
 */
using Torbelix.Automation.Pcl.Common.Models;

namespace SyveNo.ClientApp.Models
{
    public class TorbelixSsdpDevice : ModelBase
    {
        public DeviceType DeviceType { get; set; }
        public string IpAddress { get; set; }
        public string UniqueId { get; set; }
        public bool IsApMode { get; set; }
    }
}

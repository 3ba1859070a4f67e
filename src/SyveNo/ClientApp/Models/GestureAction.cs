/*
 * Describes one device action fired by a gesture: the target device and point, the value to apply,
 * and the GestureType that triggers it. It has the same action fields as EventAction but no
 * display text.
 */
using Torbelix.Automation.Pcl.Common;
using Torbelix.Automation.Pcl.Common.Models;

namespace SyveNo.ClientApp.Models
{
    public class GestureAction : ModelBase
    {
        public int EventId { get; set; }
        public int DeviceId { get; set; }
        public string DeviceUniqueId { get; set; }
        public int DevicePointId { get; set; }

        public DevicePointType DevicePointType { get; set; }
        public int DevicePointUniquePin { get; set; }
        public bool OnOffState { get; set; }
        public int DimmLevel { get; set; }
        public int TemparatureLevel { get; set; }
        public GestureType GestureType { get; set; }
    }
}

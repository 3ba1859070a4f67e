/*
 * Describes one device action within an event: which device and point to drive, and the on/off,
 * dim or temperature value to apply. It also builds a display string for the action.
 */
using Torbelix.Automation.Pcl.Common.Models;

namespace SyveNo.ClientApp.Models
{
    public class EventAction:ModelBase
    {
        public int EventId { get; set; }
        public int DeviceId { get; set; }
        public string DeviceUniqueId { get; set; }
        public int DevicePointId { get; set; }
        public int DevicePointUniquePin { get; set; }
        public bool OnOffState { get; set; }
        public int DimmLevel { get; set; }
        public int TemparatureLevel { get; set; }
        public DevicePointType DevicePointType { get; set; }
        public DeviceType DeviceType { get; set; }
        public string DeviceName { get; set; }
        public string PointName { get; set; }
        public bool IsSelected { get; set; }
        public string DisplayActionData
        {
            get
            {
                // Lock actions read "ON" or "OFF" from OnOffState. Dimmer and Dimmer0_10 show
                // DimmLevel with a percent sign, so 75 gives "75%". Any other point type gives an
                // empty string, so TemparatureLevel never appears here.
                if(DevicePointType == DevicePointType.Lock)
                {
                    if (OnOffState)
                    {
                        return "ON";
                    }
                    else
                    {
                        return "OFF";
                    }
                }
                else if (DevicePointType == DevicePointType.Dimmer || DevicePointType == DevicePointType.Dimmer0_10)
                {
                    return $"{DimmLevel}%";
                }
                return string.Empty;
            }
        }
    }
}

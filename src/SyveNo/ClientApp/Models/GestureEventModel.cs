/*
 * Links a gesture device, by id and unique id, to separate action lists for up, down, left, right
 * and hold gestures. Each list is a plain auto-property and stays null until assigned.
 */
using System.Collections.Generic;

namespace SyveNo.ClientApp.Models
{
    public class GestureEventModel : ModelBase
    {
        public string UniqueId { get; set; }
        public int GestureDeviceId { get; set; }
        public string GestureDeviceUniqueId { get; set; }
       
        public IEnumerable<GestureAction> UpGestureActions { get; set; }
        public IEnumerable<GestureAction> DownGestureActions { get; set; }
        public IEnumerable<GestureAction> LeftGestureActions { get; set; }
        public IEnumerable<GestureAction> RightGestureActions { get; set; }

        public IEnumerable<GestureAction> HoldGestureActions { get; set; }
    }
}

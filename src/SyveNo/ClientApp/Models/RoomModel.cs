/*
 * Describes a room that belongs to a hub, with its name, description, image and the devices shown
 * in it.
 */
using System.Collections.Generic;

namespace SyveNo.ClientApp.Models
{
    public class RoomModel:ModelBase
    {
        private string _roomImage;

        public RoomModel()
        {
            // The default is set through the property, so every new room starts with "room.png"
            // until a caller replaces it.
            RoomImage = "room.png";
        }
        public string Name { get; set; }
        public string Description { get; set; }
        public int HubModelId { get; set; }
        public bool UseIcon { get; set; }
        public string RoomImage
        {
            get
            {
                return _roomImage;
            }
            set
            {
                _roomImage = value;
                RaisePropertyChanged(nameof(RoomImage));
            }
        }
        [SQLite.Ignore]
        public IEnumerable<DeviceModel> Devices { get; set; }
    }
}

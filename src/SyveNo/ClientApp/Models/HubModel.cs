/*
 * Holds a hub's name, IP address, key and description. Each setter stores the value in its backing
 * field and then calls RaisePropertyChanged with the property's name. It has the same three hub
 * fields as AppSetting, plus a description.
 */
using Torbelix.Automation.Pcl.Common;

namespace SyveNo.ClientApp.Models
{
    public class HubModel : ModelBase
    {
        private string _hubName;
        private string _hubIp;
        private string _hubKey;
        private string _hubDescription;

        public string HubName
        {
            get
            {
                return _hubName;
            }
            set
            {
                _hubName = value;
                RaisePropertyChanged(nameof(HubName));
            }
        }
        public string HubIpAddress
        {
            get
            {
                return _hubIp;
            }
            set
            {
                _hubIp = value;
                RaisePropertyChanged(nameof(HubIpAddress));
            }
        }
        public string HubKey
        {
            get
            {
                return _hubKey;
            }
            set
            {
                _hubKey = value;
                RaisePropertyChanged(nameof(HubKey));
            }
        }
        public string Description
        {
            get
            {
                return _hubDescription;
            }
            set
            {
                // The backing field is named _hubDescription while the property is Description.
                // The notification passes the property's name, not the field's.
                _hubDescription = value;
                RaisePropertyChanged(nameof(Description));
            }
        }
    }
}

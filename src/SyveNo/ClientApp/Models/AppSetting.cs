/*
 * Holds a hub's name, IP address and key as an app setting. Each setter stores the value in its
 * backing field and then calls RaisePropertyChanged with that property's name.
 */
using Torbelix.Automation.Pcl.Common;

namespace SyveNo.ClientApp.Models
{
    public class AppSetting : ModelBase
    {
        private string _hubName;
        private string _hubIp;
        private string _hubKey;

        public string HubName
        {
            get
            {
                return _hubName;
            }
            set
            {
                _hubName = value;
                // The call comes after the store, so a handler that reads HubName sees the new
                // value.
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
    }
}

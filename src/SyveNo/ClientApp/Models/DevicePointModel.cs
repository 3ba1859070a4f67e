/*
 * Describes one controllable point on a device, such as a lock switch or dimmer, with its type
 * stored as an int and its live state. Setting PointType also fills PointTypeDescription. The
 * Name, StateText and DevicePointImage getters compute fallback labels, status text and image
 * names from the type on each read. IsActive, State, DimmerSteps and IsSelected call
 * RaisePropertyChanged after storing; the other properties are plain.
 */
using Torbelix.Automation.Pcl.Common;
using Torbelix.Automation.Pcl.Common.Models;

namespace SyveNo.ClientApp.Models
{
    public class DevicePointModel:ModelBase
    {
        private int _pointType;
        public int UniqueId { get; set; }
        public int PointType
        {
            get
            {
                return _pointType;
            }
            set
            {
                _pointType = value;
                // The int is cast to DevicePointType, so any int value is passed to
                // GetTorbelixDeviceName, including one that matches no named enum member.
                PointTypeDescription = ((DevicePointType)_pointType).GetTorbelixDeviceName();
            }
        }
        public string DeviceName { get; set; }
        private string _name;
        public string Name
        {
            get
            {
                // A blank stored name falls back to a fixed label for seven point types. For any
                // other type the blank value (null, empty or whitespace) is returned as is. The
                // fallback is computed on each read and never written back to _name.
                if(string.IsNullOrWhiteSpace(_name))
                {
                    if(_pointType == (int)DevicePointType.Lock)
                    {
                        return "Lock Switch";
                    }
                    else if(_pointType == (int)DevicePointType.Dimmer)
                    {
                        return "Dimmer";
                    }
                    else if (_pointType == (int)DevicePointType.TataSkyIr)
                    {
                        return "Tata Sky";
                    }
                    else if (_pointType == (int)DevicePointType.AirtelIr)
                    {
                        return "Airtel Tv";
                    }
                    else if (_pointType == (int)DevicePointType.DishTvIr)
                    {
                        return "Dish Tv";
                    }
                    else if (_pointType == (int)DevicePointType.VideoconD2H)
                    {
                        return "Videocon D2H";
                    }
                    else if (_pointType == (int)DevicePointType.GestureAlert)
                    {
                        return "Enable Alerts";
                    }
                }
                return _name;
            }
            set
            {
                // Setting Name does not call RaisePropertyChanged, unlike IsActive and State.
                _name = value;
            }
        }

        public int Pin { get; set; }

        private bool _isActive;
        public bool IsActive
        {
            get
            {
                return _isActive;

            }
            set
            {
                _isActive = value;
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        private bool _state;
        public bool State
        {
            get
            {
                return _state;

            }
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }
        [SQLite.Ignore]
        public string StateText
        {
            get
            {
                // An inactive point always reads "Unknown", whatever State or DimmerSteps hold.
                if(!IsActive)
                {
                    return "Unknown";
                }

                // For a lock, State false gives "CLOSED" and true gives "OPEN".
                if (PointType == (int)DevicePointType.Lock)
                {
                    if(!State)
                    {

                        return "CLOSED";
                    }
                    return "OPEN";
                }
                // A dimmer shows the raw step count: DimmerSteps 40 gives "40". Dimmer0_10 and
                // every other type fall through to "Unknown".
                if (PointType == (int)DevicePointType.Dimmer)
                {
                    return DimmerSteps.ToString();
                }
                return "Unknown";
            }
        }
        [SQLite.Ignore]
        public string DevicePointImage
        {
            get
            {
                // Dimmer and Dimmer0_10 share one image. Types with no case here, GestureAlert and
                // VideoconD2H included, return null.
                if (_pointType == (int)DevicePointType.Lock)
                {
                    return "lock50px.png";
                }
                else if (_pointType == (int)DevicePointType.Dimmer || _pointType == (int)DevicePointType.Dimmer0_10)
                {
                    return "dimmer_50.png";
                }
                else if (_pointType == (int)DevicePointType.TataSkyIr)
                {
                    return "tatasky_60.png";
                }
                else if (_pointType == (int)DevicePointType.AirtelIr)
                {
                    return "airtel_50.png";
                }
                else if (_pointType == (int)DevicePointType.DishTvIr)
                {
                    return "dt_50.png";
                }
                else
                {
                    return null;
                }
            }
            private set
            {

            }
       }

        private int _dimmerSteps;
        public int DimmerSteps
        {
            get
            {
                return _dimmerSteps;
            }
            set
            {
                _dimmerSteps = value;
                RaisePropertyChanged("DimmerSteps");
            }
        }

        [SQLite.Ignore]
        public string ParentDeviceUniqueId { get; set; }

        /// <summary>
        /// Filled by the PointType setter and not stored, so it holds a value only once PointType
        /// is assigned on this instance.
        /// </summary>
        [SQLite.Ignore]
        public string PointTypeDescription { get; set; }

        private bool _isSelected;
        [SQLite.Ignore]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
    }
}

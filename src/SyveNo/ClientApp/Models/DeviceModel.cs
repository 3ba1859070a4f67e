/*
 * Describes one device as kept in the app database and fills in display defaults when its type is
 * set. The DeviceType setter picks an image file for known types, and a name and description from
 * the type's extension methods. It fills these only where the fields are still blank, so the order
 * in which properties are assigned decides which values win. Points, selection state and the image
 * are excluded from the SQLite table mapping.
 */
using Torbelix.Automation.Pcl.Common;
using Torbelix.Automation.Pcl.Common.Models;
using System;
using System.Collections.Generic;

namespace SyveNo.ClientApp.Models
{
    public class DeviceModel : ModelBase
    {
        public string UniqueId { get; set; }
        private DeviceType deviceType;
        public DeviceType DeviceType
        {
            get
            {
                return deviceType;
            }
            set
            {
                deviceType = value;

                // The image is defaulted only when blank. A DeviceImage assigned before DeviceType
                // survives; one assigned after replaces the default. Types with no case below,
                // such as SmartRelay or SmartBoardTouch, leave it blank.
                if (String.IsNullOrWhiteSpace(DeviceImage))
                {
                    if (deviceType == DeviceType.SmartBoard)
                    {
                        DeviceImage = "smartBoard.png";
                    }
                    else if (deviceType == DeviceType.Appliance || deviceType == DeviceType.Appliance16)
                    {
                        DeviceImage = "hpRelay.png";
                    }
                    else if (deviceType == DeviceType.SmartBoardDirect || deviceType == DeviceType.SmartBoardObsolete)
                    {
                        // SmartBoardDirect and SmartBoardObsolete reuse the same image file as the
                        // appliance types.
                        DeviceImage = "hpRelay.png";
                    }
                    else if (deviceType == DeviceType.IrDevice)
                    {
                        DeviceImage = "irDevice_50.png";
                    }
                    else if (deviceType == DeviceType.Sb50 || deviceType == DeviceType.Sb50Touch4_12)
                    {
                        DeviceImage = "sb50.png";
                    }
                    else if (deviceType == DeviceType.TempSensorThermostat)
                    {
                        DeviceImage = "thermostat_50.png";
                    }
                    else if (deviceType == DeviceType.LaserSensor)
                    {
                        DeviceImage = "laser_50.png";
                    }
                    else if (deviceType == DeviceType.SmartGas)
                    {
                        DeviceImage = "gas_50.png";
                    }
                    else if (deviceType == DeviceType.SmokeSensor)
                    {
                        DeviceImage = "smoke_50.png";
                    }
                    else if (deviceType == DeviceType.GestureSensor)
                    {
                        DeviceImage = "gesture_50.png";
                    }
                    else if (deviceType == DeviceType.IrBlaster)
                    {
                        DeviceImage = "Irblaster_50.png";
                    }
                    else if (deviceType == DeviceType.IrGestureSensor)
                    {
                        DeviceImage = "ir_gesture_50.png";
                    }
                    else if (deviceType == DeviceType.RGBNode)
                    {
                        DeviceImage = "rgb_50.png";
                    }
                    else if (deviceType == DeviceType.DoorLock)
                    {
                        DeviceImage = "doorlock50.png";
                    }
                }

                // Name and DeviceDescription are set together and only when Name is blank. A
                // device that already has a name keeps whatever DeviceDescription it had, even
                // null.
                if (String.IsNullOrWhiteSpace(Name))
                {
                    Name = deviceType.GetTorbelixDeviceName();
                    DeviceDescription = deviceType.GetTorbelixDescription();
                }
            }
        }
        public string DeviceDescription { get; set; }
        public string HostName { get; set; }
        public string IpAddress { get; set; }
        public int RoomId { get; set; }
        public string Name { get; set; }
        public int HubModelId { get; set; }
        public bool IsInApMode { get; set; }
        public string SerialNumber { get; set; }
        [SQLite.Ignore]
        public IEnumerable<DevicePointModel> Points { get; set; }
        [SQLite.Ignore]
        public bool IsSelected { get; set; }
        /// <summary>
        /// Not stored in the database, so each instance holds only what the DeviceType setter or a
        /// caller assigns to it.
        /// </summary>
        [SQLite.Ignore]
        public string DeviceImage { get; set; }
    }
}

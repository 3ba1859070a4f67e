/*
 * Supplies device lists from the app database. One method passes the database's device list
 * straight through; the other keeps nine board, appliance and relay types and indexes them by
 * position.
 */
using Torbelix.Automation.Pcl.Common.Models;
using SyveNo.ClientApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveNo.ClientApp.Data
{
    public static class DevicesHelper
    {
        public static IEnumerable<DeviceModel> GetAllDevices()
        {
            return App.Database.GetAllDevices(false);
        }

        public static IDictionary<int, DeviceModel> GetDevicesDictionary()
        {
            var devices =  GetAllDevices();
            if(devices is null)
            {
                return null;
            }
            // Only the listed types pass, and their order follows the database enumeration. IR
            // devices, sensors, locks and any other types are left out.
            var deviceslist = devices.Where(d => d.DeviceType == DeviceType.SmartBoardDirect || d.DeviceType == DeviceType.Appliance
            || d.DeviceType == DeviceType.SmartBoard || d.DeviceType == DeviceType.SmartBoardObsolete || d.DeviceType == DeviceType.SmartBoardTouch
            || d.DeviceType == DeviceType.Sb50 || d.DeviceType == DeviceType.Appliance16 || d.DeviceType == DeviceType.Sb50Touch4_12
            || d.DeviceType == DeviceType.SmartRelay).ToList();

            var deviceDict = new Dictionary<int, DeviceModel>();

            // Keys are zero-based positions in the filtered list, not device ids: three matching
            // devices get keys 0, 1 and 2.
            for (int i = 0; i < deviceslist.Count(); i++)
            {
                deviceDict.Add(i, deviceslist.ElementAt(i));
            }

            return deviceDict;
        }
    }
}

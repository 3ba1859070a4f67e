/*
 * Talks to devices over HTTP and SSDP. HttpService asks the device at a given address to validate
 * a serial number. TorbelixSsdpService searches the network and fetches registration info for
 * matching devices from their /getinfo endpoint. If a device's description cannot be read, the
 * search queries a fixed soft-AP address instead and flags that result as in AP mode. Each HTTP
 * call creates and disposes its own HttpClient. Failures are swallowed, so callers get false, null
 * or a partial list instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Models;
using Newtonsoft.Json;
using SyveNo.ClientApp.Models;
using Rssdp;

namespace DradeRix.ClientApp.Communication
{
    class HttpService
    {
        /// <summary>
        /// An unreachable device gives false, as a refused serial number does.
        /// </summary>
        public static async Task<bool> ValidateSerialNumber(string ipAddress, string serialNum)
        {
            try
            {
                return await GetHttpResult(ipAddress, serialNum);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends GET /validatechipid with the serial number as an escaped query value, and a null
        /// serial becomes an empty value, so "AB 12" is sent as "AB%2012".
        /// </summary>
        private static async Task<bool> GetHttpResult(string ipAddress, string serialNum)
        {
            bool result = false;
            var uri = new Uri($"http://{ipAddress}/validatechipid?serialnum={Uri.EscapeDataString(serialNum ?? string.Empty)}", UriKind.RelativeOrAbsolute);

            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(uri);
                // The result stays false unless the response succeeds and its body parses as a
                // boolean, so a 200 with "true" or "True" gives true, while a 200 with "yes" gives
                // false.
                if (response != null && response.IsSuccessStatusCode)
                {
                    bool.TryParse(await response.Content.ReadAsStringAsync(), out result);
                }
            }

            return result;
        }
    }

    public static class TorbelixSsdpService
    {
        /// <summary>
        /// Queried when a discovered device's description throws; entries from it get IsInApMode
        /// set to true.
        /// </summary>
        private const string LocalDeviceSoftApIP = "192.168.4.1";

        private const string SsdpDeviceType = "STARLOCK";

        public static async Task<IEnumerable<DeviceInfo>> SearchForDevices()
        {
            var deviceList = new List<DeviceInfo>();
            try
            {
                using (var deviceLocator = new SsdpDeviceLocator())
                {
                    var allDevices = await deviceLocator.SearchAsync();
                    // Keeps only responses whose notification type matches; the device description
                    // must also report the same type before it is used.
                    List<DiscoveredSsdpDevice> foundDevices =
                        allDevices.Where(d => d.NotificationType == SsdpDeviceType).ToList();

                    foreach (DiscoveredSsdpDevice foundDevice in foundDevices)
                    {
                        try
                        {
                            var device = await foundDevice.GetDeviceInfo();
                            if (device.DeviceType == SsdpDeviceType)
                            {
                                // Asks the same host that served the description for registration
                                // info; a null answer adds nothing to the list.
                                var deviceInfo = await GetDeviceRegInfoOverHttp(foundDevice.DescriptionLocation.Host);
                                if (deviceInfo != null)
                                {
                                    deviceInfo.IsInApMode = false;
                                    deviceList.Add(deviceInfo);
                                }
                            }

                        }
                        catch (Exception)
                        {
                            // Each device whose description fails triggers its own query here, so
                            // the list can hold more than one entry from this address.
                            var deviceInfo = await GetDeviceRegInfoOverHttp(LocalDeviceSoftApIP);
                            if (deviceInfo != null)
                            {
                                deviceInfo.IsInApMode = true;
                                deviceList.Add(deviceInfo);
                            }
                        }

                    }
                }

            }
            catch (Exception)
            {
                
            }
            // If the search itself throws, the devices added so far are still returned.
            return deviceList;
        }

        /// <summary>
        /// Deserializes the /getinfo body as a ManagedDeviceMessage and returns its Device. Returns
        /// null on a non-success status, a blank body, a null message or any exception.
        /// </summary>
        public static async Task<DeviceInfo> GetDeviceRegInfoOverHttp(string deviceIp)
        {
            DeviceInfo deviceInfo = null;

            try
            {
                using (var httpClient = new HttpClient())
                {
                    var requestUrl = $"http://{deviceIp}/getinfo";
                    var response = await httpClient.GetAsync(new Uri(requestUrl, UriKind.RelativeOrAbsolute));
                    if (response.IsSuccessStatusCode)
                    {
                        var request = await response.Content.ReadAsStringAsync();
                        if (!string.IsNullOrWhiteSpace(request))
                        {
                            var message = JsonConvert.DeserializeObject<ManagedDeviceMessage>(request);
                            if (message != null)
                            {
                                deviceInfo = message.Device;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return deviceInfo;
        }
    }
}

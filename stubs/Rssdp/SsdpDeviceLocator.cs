// Replacement for the Rssdp library, which no registry serves here: only the members the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Rssdp
{
    /// <summary>
    /// Sends an SSDP M-SEARCH for ssdp:all and gathers the answers for a few seconds. The search goes to
    /// the setting SSDP_SEARCH_ADDRESS (host:port) when it is set, else to the SSDP multicast group.
    /// </summary>
    public sealed class SsdpDeviceLocator : IDisposable
    {
        private static readonly TimeSpan SearchWaitTime = TimeSpan.FromSeconds(2);

        private readonly UdpClient __client = new UdpClient(new IPEndPoint(IPAddress.Any, 0));

        public async Task<IEnumerable<DiscoveredSsdpDevice>> SearchAsync()
        {
            var target = IPEndPoint.Parse(Environment.GetEnvironmentVariable("SSDP_SEARCH_ADDRESS") ?? "239.255.255.250:1900");
            var search = "M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nMAN: \"ssdp:discover\"\r\nMX: 1\r\nST: ssdp:all\r\n\r\n";
            await __client.SendAsync(Encoding.ASCII.GetBytes(search), target);

            var found = new List<DiscoveredSsdpDevice>();
            var deadline = DateTime.UtcNow + SearchWaitTime;
            while (DateTime.UtcNow < deadline)
            {
                var receive = __client.ReceiveAsync();
                if (await Task.WhenAny(receive, Task.Delay(deadline - DateTime.UtcNow)) != receive)
                {
                    break;
                }
                var headers = ParseHeaders(Encoding.ASCII.GetString(receive.Result.Buffer));
                if (headers.TryGetValue("ST", out var st) && headers.TryGetValue("LOCATION", out var location)
                    && Uri.TryCreate(location, UriKind.Absolute, out var uri)
                    && !found.Any(d => d.NotificationType == st && d.DescriptionLocation == uri))
                {
                    found.Add(new DiscoveredSsdpDevice { NotificationType = st, DescriptionLocation = uri });
                }
            }
            return found;
        }

        private static Dictionary<string, string> ParseHeaders(string response)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in response.Split("\r\n").Skip(1))
            {
                var colon = line.IndexOf(':');
                if (colon > 0)
                {
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
            }
            return headers;
        }

        public void Dispose()
        {
            __client.Dispose();
        }
    }

    public class DiscoveredSsdpDevice
    {
        public string NotificationType { get; set; }

        public Uri DescriptionLocation { get; set; }

        /// <summary>
        /// Fetches and reads the device's UPnP description.
        /// </summary>
        public async Task<SsdpDevice> GetDeviceInfo()
        {
            using (var httpClient = new HttpClient())
            {
                var root = XElement.Parse(await httpClient.GetStringAsync(DescriptionLocation));
                var device = root.Elements().First(e => e.Name.LocalName == "device");
                string Value(string name) => device.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
                // "urn:schemas-upnp-org:device:STARLOCK:1" has the type "STARLOCK".
                var deviceType = Value("deviceType") ?? string.Empty;
                var parts = deviceType.Split(':');
                return new SsdpDevice
                {
                    DeviceType = parts.Length >= 5 ? parts[3] : deviceType,
                    SerialNumber = Value("serialNumber")
                };
            }
        }
    }

    public class SsdpDevice
    {
        public string DeviceType { get; set; }

        public string SerialNumber { get; set; }
    }
}

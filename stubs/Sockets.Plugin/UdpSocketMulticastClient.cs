// Replacement for the rda.SocketsForPCL library, which no registry serves here: only the members the app calls.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sockets.Plugin.Abstractions;

namespace Sockets.Plugin.Abstractions
{
    public class UdpSocketMessageReceivedEventArgs : EventArgs
    {
        public UdpSocketMessageReceivedEventArgs(byte[] byteData)
        {
            ByteData = byteData;
        }

        public byte[] ByteData { get; private set; }
    }
}

namespace Sockets.Plugin
{
    /// <summary>
    /// Joins a multicast group on its port, raises MessageReceived for each datagram and sends to the group.
    /// </summary>
    public class UdpSocketMulticastClient : IDisposable
    {
        private UdpClient __client;
        private IPEndPoint __group;

        public int TTL { get; set; } = 1;

        public event EventHandler<UdpSocketMessageReceivedEventArgs> MessageReceived;

        public Task JoinMulticastGroupAsync(string multicastAddress, int port)
        {
            __group = new IPEndPoint(IPAddress.Parse(multicastAddress), port);
            __client = new UdpClient();
            __client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            __client.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            __client.JoinMulticastGroup(__group.Address, TTL);
            _ = ReceiveLoop(__client);
            return Task.CompletedTask;
        }

        private async Task ReceiveLoop(UdpClient client)
        {
            try
            {
                while (true)
                {
                    var result = await client.ReceiveAsync();
                    MessageReceived?.Invoke(this, new UdpSocketMessageReceivedEventArgs(result.Buffer));
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
        }

        public async Task SendMulticastAsync(byte[] data)
        {
            await __client.SendAsync(data, data.Length, __group);
        }

        public void Dispose()
        {
            __client?.Dispose();
            __client = null;
        }
    }
}

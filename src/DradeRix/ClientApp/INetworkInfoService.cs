/*
 * Declares two connectivity checks, Wi-Fi and any connection, each returning a nullable bool.
 */
namespace DradeRix.ClientApp
{
    public interface INetworkInfoService
    {
        bool? IsConnectedToWifi();


        bool? IsConnected();
    }
}

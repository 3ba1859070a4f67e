/*
 * Reports whether the device has network access and whether it is on Wi-Fi, and the dependency
 * attribute below exposes it to shared code. The connectivity manager is fetched once. Both
 * queries read the active network and give one of three answers: null if the manager is missing or
 * the call throws, false if there is no active network, and otherwise the checked value.
 */
using Android.Content;
using Android.Net;
using DradeRix.ClientApp;

[assembly: Xamarin.Forms.Dependency(typeof(SyveNo.ClientApp.Droid.NetworkInfoService))]
namespace SyveNo.ClientApp.Droid
{
    public class NetworkInfoService : INetworkInfoService
    {
        private ConnectivityManager _connectivityManager;

        public NetworkInfoService()
        {
            var context = Android.App.Application.Context;
            // With no application context the field stays null, and both queries then return null
            // instead of throwing.
            if (context != null)
            {
                _connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            }
        }

        public bool? IsConnectedToWifi()
        {
            try
            {
                if (_connectivityManager == null) return null;

                var activeConnection = _connectivityManager.ActiveNetworkInfo;
                if (activeConnection == null)
                    return false;

                return activeConnection.Type == ConnectivityType.Wifi;
            }
            catch
            {
                return null;
            }
        }

        public bool? IsConnected()
        {
            try
            {
                if (_connectivityManager == null) return null;

                var activeConnection = _connectivityManager.ActiveNetworkInfo;
                if (activeConnection == null)
                    return false;

                return activeConnection.IsConnected;
            }
            catch
            {
                return null;
            }
        }
    }
}

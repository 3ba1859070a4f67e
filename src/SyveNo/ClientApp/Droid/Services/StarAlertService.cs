using Android.App;
using Android.Content;
using Android.OS;
using SyveNo.ClientApp.Communication.Mqtt;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Xamarin.Forms;

namespace SyveNo.ClientApp.Droid.Services
{
    /// <summary>
    /// While it runs, every lock alert is shown as a toast and App.IsAlertServiceRunning stays true.
    /// </summary>
    [Service]
    public class StarAlertService : Service
    {
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // A second start of a running service must not hook the handler twice.
            CommFactory.MessageRecieved -= OnMessageRecieved;
            CommFactory.MessageRecieved += OnMessageRecieved;
            App.IsAlertServiceRunning = true;
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            CommFactory.MessageRecieved -= OnMessageRecieved;
            App.IsAlertServiceRunning = false;
            base.OnDestroy();
        }

        private void OnMessageRecieved(object sender, DeviceMessageBase e)
        {
            if (e is EspDeviceAlertMessage alert && (e.MessageType == DeviceMessageType.DeviceAlert || e.MessageType == DeviceMessageType.AlertMessage))
            {
                // Messages arrive on the broker's thread; toasts belong on the main thread.
                Device.BeginInvokeOnMainThread(() => UserMessageHelper.ShowToast(alert.AlertMessage));
            }
        }
    }
}

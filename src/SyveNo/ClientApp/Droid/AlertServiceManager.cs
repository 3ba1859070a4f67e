/*
 * Starts, stops and checks a background alert service on Android, and the dependency attribute
 * below exposes it to shared Xamarin.Forms code. The constructor builds two explicit intents for
 * the same service class, each with its own action string, and the start and stop calls reuse
 * them. The running check asks the system's activity manager instead.
 */
using Android.App;
using Android.Content;
using SyveNo.ClientApp.Droid.Services;

[assembly: Xamarin.Forms.Dependency(typeof(SyveNo.ClientApp.Droid.AlertServiceManager))]
namespace SyveNo.ClientApp.Droid
{
    public class AlertServiceManager : IAlertServiceManager
    {
        Intent startServiceIntent;
        Intent stopServiceIntent;

        public AlertServiceManager()
        {
            startServiceIntent = new Intent(Application.Context, typeof(StarAlertService));
            startServiceIntent.SetAction("Torbelix.Star.Automation.action.START_SERVICE");
            stopServiceIntent = new Intent(Application.Context, typeof(StarAlertService));
            stopServiceIntent.SetAction("Torbelix.Star.Automation.action.STOP_SERVICE");
        }

        public void StartAlertService()
        {
            Application.Context.StartService(startServiceIntent);
        }

        public void StopAlertService()
        {
            Application.Context.StopService(stopServiceIntent);
        }

        public bool IsAlertServiceRunning()
        {
            ActivityManager manager = (ActivityManager)Application.Context.GetSystemService(Context.ActivityService);

            // int.MaxValue asks for every running service. A service counts as a match when its
            // class name merely contains the text, so any service whose name includes it is
            // reported as running.
            foreach (ActivityManager.RunningServiceInfo service in manager.GetRunningServices(int.MaxValue))
            {
                if (service.Service.ClassName.Contains("StarAlertService"))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

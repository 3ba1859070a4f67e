/*
 * Declares starting, stopping and querying whether the alert service is running.
 */
namespace SyveNo.ClientApp
{
    public interface IAlertServiceManager
    {
        void StartAlertService();
        void StopAlertService();
        bool IsAlertServiceRunning();
    }
}

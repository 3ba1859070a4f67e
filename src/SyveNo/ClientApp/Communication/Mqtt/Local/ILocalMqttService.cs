/*
 * Adds nothing to IMqttServiceBase and gives the same contract under a separate type.
 */
namespace SyveNo.ClientApp.Communication.Mqtt.Local
{
    public interface ILocalMqttService : IMqttServiceBase
    {
    }
}

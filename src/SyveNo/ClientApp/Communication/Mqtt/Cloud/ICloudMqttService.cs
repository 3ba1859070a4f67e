/*
 * Declares no members beyond IMqttServiceBase, so it differs only as a distinct type.
 */
namespace SyveNo.ClientApp.Communication.Mqtt.Cloud
{
    public interface ICloudMqttService : IMqttServiceBase
    {
    }
}

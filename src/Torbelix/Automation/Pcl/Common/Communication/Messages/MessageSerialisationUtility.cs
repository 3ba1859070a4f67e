/*
 * Turns device messages into UTF-8 JSON bytes and back. Writing serialises the object's runtime
 * class, so subclass fields are included. The JSON holds no class name, so reading picks the class
 * from the MessageType field and from whether a Device field is present.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Torbelix.Automation.Pcl.Common.Communication.Messages
{
    /// <summary>
    /// Messages travel as UTF-8 JSON of their own class.
    /// </summary>
    public static class MessageSerialisationUtility
    {
        public static byte[] ToBytes(DeviceMessageBase message)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
        }

        /// <summary>
        /// Gives the matching message class, or null for bytes that are no message.
        /// </summary>
        public static DeviceMessageBase ToDeviceMessageBase(byte[] bytes)
        {
            // Text that is not a JSON object, such as an array or plain words, makes JObject.Parse
            // throw a JsonException, and the method gives null.
            try
            {
                var json = JObject.Parse(Encoding.UTF8.GetString(bytes));
                var type = json[nameof(DeviceMessageBase.MessageType)];
                if (type == null)
                {
                    return null;
                }

                var messageType = type.ToObject<DeviceMessageType>();
                // Alert types are tested before Device, so an alert that carries a Device is still
                // read as EspDeviceAlertMessage.
                if (messageType == DeviceMessageType.DeviceAlert || messageType == DeviceMessageType.AlertMessage)
                {
                    return json.ToObject<EspDeviceAlertMessage>();
                }

                var device = json[nameof(ManagedDeviceMessage.Device)];
                // A Device that is JSON null counts as absent, so the message comes back as a
                // plain DeviceMessageBase.
                if (device != null && device.Type != JTokenType.Null)
                {
                    return json.ToObject<ManagedDeviceMessage>();
                }

                return json.ToObject<DeviceMessageBase>();
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}

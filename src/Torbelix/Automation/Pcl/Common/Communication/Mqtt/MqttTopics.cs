namespace Torbelix.Automation.Pcl.Common.Communication.Mqtt
{
    public enum MqttTopicType
    {
        Command,
        HubCommand
    }

    public static class MqttTopics
    {
        /// <summary>
        /// One topic for each type and id, for example "torbelix/AB12/hubcommand".
        /// </summary>
        public static string ToMqttTopic(MqttTopicType topicType, string id)
        {
            return $"torbelix/{id}/{topicType.ToString().ToLowerInvariant()}";
        }
    }
}

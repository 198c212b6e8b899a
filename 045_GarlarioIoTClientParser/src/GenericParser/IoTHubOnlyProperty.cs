namespace Garlario.IoT.Client.Parser.GenericParser
{
    /// <summary>
    /// A value sent once to the IoT hub on the next IoTHubOnly flush.
    /// </summary>
    public class IoTHubOnlyProperty
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string Value { get; set; }
    }
}

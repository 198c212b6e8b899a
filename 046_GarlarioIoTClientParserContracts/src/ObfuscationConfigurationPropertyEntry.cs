namespace Garlario.IoT.Client.Parser.Contracts
{
    /// <summary>
    /// One key-value pair for the Replacement mode.
    /// </summary>
    public class ObfuscationConfigurationPropertyEntry
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}

/*
 * A single key and string value, kept as one element of the repository's JSON list.
 */
namespace Garlario.IoT.Client.Parser
{
    public class ConfigurationEntry
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}

/*
 * Holds per-property hiding rules plus a master switch, read and written as JSON by its
 * repository.
 */
namespace Garlario.IoT.Client.Parser.Contracts
{
    public class ObfuscationConfiguration : IObfuscationConfiguration
    {
        public ObfuscationConfigurationProperty[] Properties { get; set; }

        public bool IsObfuscationEnabled
        {
            get;
            set;
        }
    }
}

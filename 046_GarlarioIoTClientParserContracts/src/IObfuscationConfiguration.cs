namespace Garlario.IoT.Client.Parser.Contracts
{
    public interface IObfuscationConfiguration
    {
        ObfuscationConfigurationProperty[] Properties { get; set; }

        bool IsObfuscationEnabled { get; set; }
    }
}

/*
 * Contract for replacing a named property's value with a hidden form and reporting whether it did.
 */
namespace Garlario.IoT.Client.Parser
{
    public interface IObfuscator
    {
        bool TryObfuscate(string propertyName, string propertyValue, out string obfuscatedValue);
    }
}

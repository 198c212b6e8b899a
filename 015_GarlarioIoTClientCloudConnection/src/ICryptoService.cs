/*
 * Encrypts and decrypts strings, with a property name passed alongside each value.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface ICryptoService
    {
        string Encrypt(string plainText, string propertyName);

        string Decrypt(string encryptedText, string propertyName);
    }
}

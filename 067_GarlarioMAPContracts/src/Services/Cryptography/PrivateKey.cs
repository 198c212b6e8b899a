namespace Garlario.MAP.Contracts.Services.Cryptography
{
    /// <summary>
    /// A private key named by the key it stands for.
    /// </summary>
    public class PrivateKey
    {
        public PrivateKey(string keyName)
        {
            KeyName = keyName;
        }

        public string KeyName { get; }
    }
}

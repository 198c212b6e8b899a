/*
 * Default factory that creates a new RSACryptoServiceProvider of the given key size on each call.
 */
using System.Security.Cryptography;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Factorys
{
    internal class RsaCryptoServiceProviderFactory : IRsaCryptoServiceProviderFactory
    {
        public RSACryptoServiceProvider CreateRsaCryptoServiceProvider(int keySize)
        {
            return new RSACryptoServiceProvider(keySize);
        }
    }
}

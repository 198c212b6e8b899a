/*
 * Abstraction for creating an RSACryptoServiceProvider of a requested key size.
 */
using System.Security.Cryptography;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Factorys
{
    internal interface IRsaCryptoServiceProviderFactory
    {
        RSACryptoServiceProvider CreateRsaCryptoServiceProvider(int keySize);
    }
}

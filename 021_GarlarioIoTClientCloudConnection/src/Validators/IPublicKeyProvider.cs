/*
 * Contract that tries to obtain RSA public key parameters, reporting success.
 */
using System.Security.Cryptography;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators
{
    internal interface IPublicKeyProvider
    {
        bool TryGetPublicKey(out RSAParameters parameter);
    }
}

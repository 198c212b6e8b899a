/*
 * Supplies the client's cryptography settings as fixed values, building a new key and list on
 * every property read.
 */
using System.Collections.Generic;
using Garlario.MAP.Contracts.Services.Cryptography;
using Garlario.MAP.Services.Cryptography;

namespace Garlario.IoT.Client.Common.Configuration
{
    public class IoTClientCryptoConfiguration : ICryptoConfiguration
    {
        public PrivateKey ApplicationKey
        {
            get { return new PrivateKey("IoTClient"); }
        }

        public IReadOnlyList<PublicKey> ValidPublicKeys
        {
            // Empty, so no public key is listed as valid.
            get { return new List<PublicKey>(); }
        }
    }
}

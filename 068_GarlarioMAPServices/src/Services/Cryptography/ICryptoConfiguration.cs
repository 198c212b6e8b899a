using System.Collections.Generic;
using Garlario.MAP.Contracts.Services.Cryptography;

namespace Garlario.MAP.Services.Cryptography
{
    /// <summary>
    /// The key of the application and the public keys it accepts; handed in by the host program.
    /// </summary>
    public interface ICryptoConfiguration
    {
        PrivateKey ApplicationKey { get; }

        IReadOnlyList<PublicKey> ValidPublicKeys { get; }
    }
}

/*
 * Public key type that declares no members or state.
 */
namespace Garlario.MAP.Contracts.Services.Cryptography
{
    public class PublicKey
    {
    }
}

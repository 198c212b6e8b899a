/*
 * Entry point that yields the local machine root key as an IRegistryKeyWrapper.
 */
namespace Garlario.IoT.Client.Common.Contracts
{
    public interface IRegistryWrapper
    {
        IRegistryKeyWrapper LocalMachine();
    }
}

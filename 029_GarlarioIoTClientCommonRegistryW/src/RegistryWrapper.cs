/*
 * Each LocalMachine call returns a new root-key wrapper, which the caller disposes.
 */
using Garlario.IoT.Client.Common.Contracts;

namespace Garlario.IoT.Client.Common.RegistryWrapper;

internal class RegistryWrapper : IRegistryWrapper
{
    public IRegistryKeyWrapper LocalMachine()
    {
        return new LocalMachineRegistryKeyWrapper();
    }
}

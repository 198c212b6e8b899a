/*
 * Registers both registry wrappers with the container as singletons. The key wrapper is built by a
 * factory that passes Argument.Of<RegistryKey>() to its constructor.
 */
using Microsoft.Win32;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Common.RegistryWrapper.Properties;

internal class DiModule : IModule
{
    public void Register(ITypeRegistry registry)
    {
        registry.RegisterSingleton<IRegistryWrapper, RegistryWrapper>();
        registry.RegisterSingleton<IRegistryKeyWrapper, RegistryKeyWrapper>(() => new RegistryKeyWrapper(Argument.Of<RegistryKey>()));
    }
}

/*
 * Registers NamedPipeService as the singleton implementation of INamedPipeService in the supplied
 * type registry.
 */
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.PipeService.Properties
{
  internal class DiModule : IModule
  {
    public void Register(ITypeRegistry registry)
    {
      registry.RegisterSingleton<INamedPipeService, NamedPipeService>();
    }
  }
}

/*
 * Registers InstrumentRegistration as the single shared IInstrumentRegistration implementation in
 * the dependency-injection registry.
 */
using Garlario.IoT.Client.CloudConnection.Register.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.Register.Properties;

internal class DiModule: IModule
{
  public void Register(ITypeRegistry registry)
  {
    registry.RegisterSingleton<IInstrumentRegistration, InstrumentRegistration>();
  }
}

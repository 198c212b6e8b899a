/*
 * Registers HistoricalData as the singleton implementation of IHistoricalData, so resolving the
 * interface returns one shared instance.
 */
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Common.HistoricalData.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry) => registry.RegisterSingleton<IHistoricalData, HistoricalData>();
    }
}

/*
 * Registers PipeReader as the single shared IFeedReader implementation in the dependency-injection
 * type registry.
 */
using Garlario.IoT.Client.LiveData.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.LiveData.PipeReader.Properties
{
	class DiModule : IModule
	{
		public void Register(ITypeRegistry registry)
		{
			registry.RegisterSingleton<IFeedReader, PipeReader>();
		}
	}
}

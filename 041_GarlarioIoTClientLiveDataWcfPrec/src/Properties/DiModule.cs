using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.LiveData.WcfPreconditionCheck.Properties
{
    // Registration of the preconditionCheck, to make it initializable from other packages
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            // One instance is shared by every consumer, which works because the check keeps no
            // state.
            registry.RegisterSingleton<IWcfPreconditionCheck, WcfPreconditionCheck>();
        }
    }
}

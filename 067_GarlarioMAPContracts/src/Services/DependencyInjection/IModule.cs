namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    /// <summary>
    /// Implemented by each plug-in assembly (usually an internal Properties.DiModule); the module
    /// registry finds it when the assembly is registered.
    /// </summary>
    public interface IModule
    {
        void Register(ITypeRegistry registry);
    }
}

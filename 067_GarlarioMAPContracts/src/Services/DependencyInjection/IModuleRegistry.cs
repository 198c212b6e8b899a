/*
 * Collects modules from assemblies or directories, plus ready-made instances, and then builds the
 * container from them.
 */
using System.Reflection;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    public interface IModuleRegistry
    {
        void RegisterAssembly(Assembly assembly);

        void RegisterDirectory(string path, string filter);

        void RegisterInstance<T>(T instance);

        IContainer CreateContainer();
    }
}

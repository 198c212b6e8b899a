/*
 * Implements module discovery for a registry whose storage and container building live in a
 * subclass. RegisterDirectory loads each matching file and feeds it to RegisterAssembly.
 * RegisterAssembly creates every concrete IModule class, lets it register into TypeRegistry, and
 * only then calls FinishAssemblyRegistration. Instances reach the subclass through
 * RegisterInstance, and CreateContainer is left wholly to the subclass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.MAP.Services.DependencyInjection
{
    /// <summary>
    /// Registers assemblies by running their <see cref="IModule"/> classes (public or not) against
    /// the type registry, then hands each assembly to the concrete registry.
    /// </summary>
    public abstract class ModuleRegistryBase : IModuleRegistry
    {
        protected abstract ITypeRegistry TypeRegistry { get; }

        public void RegisterAssembly(Assembly assembly)
        {
            PreCondition.AssertNotNull(assembly, nameof(assembly));

            // Interfaces and abstract bases that implement IModule are skipped, because only
            // concrete classes can be instantiated below.
            var moduleTypes = GetTypes(assembly)
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IModule).IsAssignableFrom(t));
            foreach (var moduleType in moduleTypes)
            {
                // nonPublic: true lets module classes with non-public parameterless constructors
                // be created. A module class without any parameterless constructor makes this call
                // throw.
                var module = (IModule)Activator.CreateInstance(moduleType, nonPublic: true);
                module.Register(TypeRegistry);
            }

            FinishAssemblyRegistration(assembly);
        }

        public void RegisterDirectory(string path, string filter)
        {
            PreCondition.AssertNotNull(path, nameof(path));
            PreCondition.AssertNotNull(filter, nameof(filter));

            // Only the top directory is searched, for files matching the filter, such as *.dll.
            foreach (var file in Directory.EnumerateFiles(path, filter))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    // not a managed assembly
                    continue;
                }

                // Load failures other than BadImageFormatException propagate and stop the loop
                // over the remaining files.
                RegisterAssembly(assembly);
            }
        }

        public void RegisterInstance<T>(T instance)
        {
            // Registers under the static type T. For example, passing a LoggingConfiguration
            // variable registers it as LoggingConfiguration, whatever its runtime type is.
            RegisterInstance(instance, new[] { typeof(T) });
        }

        public abstract void RegisterInstance(object instance, IEnumerable<Type> interfaceTypes);

        public abstract IContainer CreateContainer();

        protected abstract void FinishAssemblyRegistration(Assembly assembly);

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // types whose dependencies cannot be loaded are skipped, the module classes remain
                return e.Types.Where(t => t != null);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Garlario.IoT.Client.Common.Configuration;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.Cryptography;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;

namespace Garlario.IoT.Client.Common.DependencyInjection
{
    /// <summary>
    /// Builds the MEF registry and container of a client program: the shared modules of the modules
    /// folder, the modules beside the program, the program itself and the configuration instances.
    /// Obtained through Instance() from the base class, so the constructor stays private.
    /// </summary>
    public class InstanceFactory : InstanceFactoryBase<InstanceFactory>
    {
        private const string FILTER = "Garlario.*.dll";

        private static readonly string ModulesPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "Modules", "Active");

        private InstanceFactory()
        {
            Registry = new MefRegistry();
            Container = Registry.CreateContainer();
            if (Directory.Exists(ModulesPath))
            {
                RegisterSharedModules();
            }

            RegisterModulesBesideExecutable();

            // The program's own parts (its exe is not matched by the dll filter).
            var program = Assembly.GetEntryAssembly();
            if (program != null && program.GetName().Name.StartsWith("Garlario.", StringComparison.Ordinal))
            {
                Registry.RegisterAssembly(program);
            }

            Registry.RegisterInstance<IDataStoreConfiguration>(
                new IoTClientDataStoreConfiguration());

            Registry.RegisterInstance<ICryptoConfiguration>(
                new IoTClientCryptoConfiguration());

            Registry.RegisterInstance(
                new LoggingConfiguration(Severity.Informational));
        }

        /// <summary>
        /// Registers the modules (assemblies with an IModule class) beside the executable that the
        /// modules folder scan did not take (it takes the copies beside the executable of the
        /// assemblies it finds).
        /// </summary>
        private void RegisterModulesBesideExecutable()
        {
            var registered = new HashSet<string>(Directory.Exists(ModulesPath)
                ? Directory.EnumerateFiles(ModulesPath, FILTER, SearchOption.AllDirectories).Select(GetFullName)
                : Enumerable.Empty<string>());

            var executablePath = Path.GetDirectoryName(typeof(InstanceFactory).Assembly.Location);
            foreach (var file in Directory.EnumerateFiles(executablePath, FILTER))
            {
                var fullName = GetFullName(file);
                if (fullName == null || registered.Contains(fullName))
                {
                    continue;
                }

                var assembly = Assembly.LoadFrom(file);
                if (GetTypes(assembly).Any(t => t.IsClass && typeof(IModule).IsAssignableFrom(t)))
                {
                    Registry.RegisterAssembly(assembly);
                }
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static string GetFullName(string file)
        {
            try
            {
                return AssemblyName.GetAssemblyName(file).FullName;
            }
            catch (BadImageFormatException)
            {
                // no managed library
                return null;
            }
        }
    }
}

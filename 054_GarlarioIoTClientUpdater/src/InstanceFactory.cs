using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Garlario.IoT.Client.Common.Configuration;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.Cryptography;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;

namespace Garlario.IoT.Client.Updater
{
    /// <summary>
    /// Sets up the MEF container for the updater from the Garlario assemblies next to it.
    /// </summary>
    internal class InstanceFactory : InstanceFactoryBase<InstanceFactory>
    {
        #region Constructors

        private InstanceFactory()
        {
            Registry = new MefRegistry();
            Container = Registry.CreateContainer();
            // Shared modules are registered before this assembly and the configuration instances.
            RegisterRequiredSharedModules();
            Registry.RegisterAssembly(typeof(InstanceFactory).Assembly);
            Registry.RegisterInstance<IDataStoreConfiguration>(new IoTClientDataStoreConfiguration());
            Registry.RegisterInstance<ICryptoConfiguration>(new IoTClientCryptoConfiguration());
            Registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
        }

        #endregion

        #region Methods

        private void RegisterRequiredSharedModules()
        {
            // Searches every subfolder of the updater's own folder, not only the top level.
            var files = Directory.EnumerateFiles(Path.GetDirectoryName(typeof(Updater).Assembly.Location)!, "Garlario.*.dll",
                SearchOption.AllDirectories);
            // Keyed by assembly full name; only the first copy of one assembly in different subfolders
            // is kept, and native files are skipped here.
            var assemblies = files
                .Select(f => (File: f, Name: TryGetAssemblyFullName(f)))
                .Where(x => x.Name != null)
                .GroupBy(x => x.Name!)
                .ToDictionary(g => g.Key, g => g.First().File);
            foreach (var assembly in assemblies)
            {
                try
                {
                    var assemblyFile = Assembly.Load(assembly.Key);
                    Registry.RegisterAssembly(assemblyFile);
                }
                catch (BadImageFormatException)
                {
                    // ignore if it is no managed library e.g. x64 / x86 native wrapped in garlario dll
                }
            }
        }

        private static string? TryGetAssemblyFullName(string file)
        {
            try
            {
                return AssemblyName.GetAssemblyName(file).FullName;
            }
            catch (BadImageFormatException)
            {
                // no managed library e.g. x64 / x86 native wrapped in garlario dll
                return null;
            }
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.Common.IntegrityCheckService;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DependencyInjection.MEF;

namespace Garlario.IoT.Client.Bootstrapper
{
    /// <summary>
    /// Starts and stops the client's modules. Creating it builds nothing; Start builds the container
    /// and resolves every client module, which starts in its constructor; Dispose stops them.
    /// </summary>
    public class Bootstrapper : IDisposable
    {
        /// <summary>
        /// Public RSA key that verifies the signature of the package definition file.
        /// </summary>
        private const string PUBLIC_KEY =
            "<RSAKeyValue><Modulus>3faRH+JjyTEgdY/PpSy3/iTVmYEz0Us7Ic67FcaYLR/wde61CO0idS+S3+PV6UPvG3QJY05JTLdOhTMRkKP9kPJt" +
            "rD+zcC7NdA2hG/nib+glmC/df0m+/O2gnQf0OjeEtDyU5efVDuf8eaPD41p5fwDjWWRIpp2t1uqtyIcUua0=</Modulus><Exponent" +
            ">AQAB</Exponent></RSAKeyValue>";

        private static readonly string RootFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client");

        private readonly List<IClientModule> _modules = new List<IClientModule>();
        private InstanceFactory _instanceFactory;
        private ILoggingChannel _loggingChannel;

        private static string ModulesFolder => Path.Combine(RootFolder, "Modules", "Active");

        private static string ModuleTempFolder => Path.Combine(RootFolder, "Modules", "ModuleTemp");

        private static string PackageDefinitionFile => Path.Combine(RootFolder, "Configurations", "PackageDefinition.xml");

        /// <summary>
        /// Checks the active modules against the package definition and replaces each missing or
        /// corrupt file with its copy in ModuleTemp. Runs before the container is built.
        /// </summary>
        public void IntegrityCheckForPlatformSetup()
        {
            try
            {
                IntegrityChecker.CheckIntegrity(PackageDefinitionFile, PUBLIC_KEY, ModulesFolder, new[] { ModulesFolder });
            }
            catch (IntegrityCheckFailedException integrityCheckFailedException)
            {
                Console.WriteLine(integrityCheckFailedException.Message);
                foreach (var file in integrityCheckFailedException.Files)
                {
                    var source = Path.Combine(ModuleTempFolder, file);
                    if (!File.Exists(source))
                    {
                        continue;
                    }

                    var target = Path.Combine(ModulesFolder, file);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(source, target, true);
                    Console.WriteLine($"{file} replaced");
                }

                // The container loads the active modules, so it is built only after the replacement.
                InstanceFactory.Instance().Get<ILoggingChannelFactory>().CreateChannel(typeof(Bootstrapper))
                    .LogException(() => "Integrity check for the platform setup failed", integrityCheckFailedException);
            }
        }

        /// <summary>
        /// Builds the container and starts every client module; a module that fails to start is
        /// logged and does not keep the others from starting.
        /// </summary>
        public void Start()
        {
            _instanceFactory = InstanceFactory.Instance();
            _loggingChannel = _instanceFactory.Get<ILoggingChannelFactory>().CreateChannel(typeof(Bootstrapper));

            // Each export is created on its own, so one throwing constructor does not abort the rest.
            var container = ((MefContainer)_instanceFactory.Container).InnerContainer;
            foreach (var export in container.GetExports<IClientModule>())
            {
                try
                {
                    var module = export.Value;
                    _modules.Add(module);
                    _loggingChannel.Log(() => $"{module.GetType().FullName} started");
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => "A client module failed to start", e);
                }
            }
        }

        /// <summary>
        /// Stops the modules in reverse start order, then disposes the container.
        /// </summary>
        public void Dispose()
        {
            for (var i = _modules.Count - 1; i >= 0; i--)
            {
                var module = _modules[i];
                try
                {
                    module.Dispose();
                    _loggingChannel.Log(() => $"{module.GetType().FullName} stopped");
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => $"{module.GetType().FullName} failed to stop", e);
                }
            }

            _modules.Clear();
            _instanceFactory?.Dispose();
        }
    }
}

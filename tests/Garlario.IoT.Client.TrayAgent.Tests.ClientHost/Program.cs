using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.ShutdownCaller;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;

namespace Garlario.IoT.Client.TrayAgent.Tests.ClientHost
{
    /// <summary>
    /// The client host as 034's Main runs it after its Windows checks (Main itself cannot run under
    /// Mono): the client modules start from the container, Main waits on the close event, and the
    /// ProcessExit handler disposes them. The container holds the shutdown caller's modules and the
    /// MAP services, with the data store in the folder given as the first argument.
    /// </summary>
    internal static class Program
    {
        private static readonly ManualResetEvent CloseEvent = new ManualResetEvent(false);
        private static List<IClientModule> _modules = new List<IClientModule>();

        private static void Main(string[] args)
        {
            var registry = new MefRegistry();
            var container = registry.CreateContainer();
            registry.RegisterAssembly(typeof(ShutdownListener).Assembly);
            registry.RegisterAssembly(typeof(LoggingChannelFactory).Assembly);
            registry.RegisterInstance<IDataStoreConfiguration>(new DataStoreConfiguration(args[0]));
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));

            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                foreach (var module in _modules)
                {
                    module.Dispose();
                }

                ((IDisposable)container).Dispose();
                Console.WriteLine($"stopped {_modules.Count} modules");
            };
            Console.CancelKeyPress += (sender, e) =>
            {
                CloseEvent.Set();
                e.Cancel = true;
            };

            _modules = container.ResolveAll<IClientModule>().ToList();
            Console.WriteLine($"started {string.Join(", ", _modules.Select(m => m.GetType().Name))}");
            CloseEvent.WaitOne();
        }

        private class DataStoreConfiguration : IDataStoreConfiguration
        {
            public DataStoreConfiguration(string baseDirectory)
            {
                BaseDirectory = baseDirectory;
            }

            public string ApplicationName => "IoT-Client";

            public string BaseDirectory { get; }
        }
    }
}

using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Garlario.IoT.Client.Bootstrapper;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.PlatformSetup;
using Garlario.MAP.Contracts.Services.Logging;

namespace ClientHostExample
{
    /// <summary>
    /// Runs the client host as 034's Main does after its Windows checks: ends at once when the
    /// instrument is not registered, creates the bootstrapper, runs the platform setup when an update
    /// left Modules\ModuleTemp, starts the modules, waits for Ctrl+C and disposes the bootstrapper.
    /// </summary>
    internal static class Program
    {
        private static readonly ManualResetEvent CloseEvent = new ManualResetEvent(false);

        internal static void Main()
        {
            // 034's own check of the stored connection settings.
            var entryPoint = Type.GetType("Garlario.IoT.Client.EntryPoint.Program, Garlario.IoT.Client.EntryPoint", true);
            if (!(bool)entryPoint.GetMethod("IsRegistered", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null))
            {
                Console.WriteLine("The instrument is not registered.");
                return;
            }

            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                CloseEvent.Set();
            };

            using (var bootstrapper = new Bootstrapper())
            {
                // A shutdown request (088) ends the process with Environment.Exit, as in 034.
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => bootstrapper.Dispose();
                SetupPlatform(bootstrapper);
                bootstrapper.Start();
                Console.WriteLine("IoT Client started, press Ctrl+C to stop.");
                CloseEvent.WaitOne();
            }

            Console.WriteLine("IoT Client stopped.");
        }

        /// <summary>
        /// 034's SetupPlatform without its unelevated restart through explorer.exe (Windows).
        /// </summary>
        private static void SetupPlatform(Bootstrapper bootstrapper)
        {
            if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "Modules", "ModuleTemp")))
            {
                return;
            }

            bootstrapper.IntegrityCheckForPlatformSetup();
            var instanceFactory = InstanceFactory.Instance();
            var loggingChannelFactory = instanceFactory.Get<ILoggingChannelFactory>();
            new SetupServiceHandler(loggingChannelFactory, new FileManager(loggingChannelFactory), instanceFactory.GetAll<ISetupService>()).Update();
            loggingChannelFactory.CreateChannel(typeof(ISetupService)).Log(() => "Platform setup completed");
        }
    }
}

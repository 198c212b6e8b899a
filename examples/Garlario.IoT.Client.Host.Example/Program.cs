using System;
using System.Threading;
using Garlario.IoT.Client.Bootstrapper;

namespace ClientHostExample
{
    /// <summary>
    /// Runs the client host as 034's Main does after its Windows checks: creates the bootstrapper,
    /// starts the modules, waits for Ctrl+C and disposes the bootstrapper.
    /// </summary>
    internal static class Program
    {
        private static readonly ManualResetEvent CloseEvent = new ManualResetEvent(false);

        internal static void Main()
        {
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                CloseEvent.Set();
            };

            using (var bootstrapper = new Bootstrapper())
            {
                // A shutdown request (088) ends the process with Environment.Exit, as in 034.
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => bootstrapper.Dispose();
                bootstrapper.Start();
                Console.WriteLine("IoT Client started, press Ctrl+C to stop.");
                CloseEvent.WaitOne();
            }

            Console.WriteLine("IoT Client stopped.");
        }
    }
}

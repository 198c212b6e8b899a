using System;
using System.Threading;

namespace Garlario.IoT.Client.TrayAgent.Tests.ClientHost
{
    /// <summary>
    /// The client host as the example runs it (034's Main can't run under Mono: WPF dialogs and
    /// kernel32/user32 calls), without the example's modules: 081's Bootstrapper starts the client
    /// modules found beside it, here the shutdown listener, and disposes them when the process ends.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var bootstrapper = new Bootstrapper.Bootstrapper();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                bootstrapper.Dispose();
                Console.WriteLine("IoT Client stopped.");
            };
            bootstrapper.Start();
            Console.WriteLine("IoT Client started");
            new ManualResetEvent(false).WaitOne();
        }
    }
}

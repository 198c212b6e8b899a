/*
 * Test helpers for the tray agent. RecordingLoggingChannelFactory hands out itself as the one
 * channel and queues each logged line, so a test can wait for an exact line. TestEnvironment
 * starts a look-alike client process or the real client host under Mono, stops processes, and
 * reaches TrayContext's private fields and methods by reflection. CreateTrayContext builds a
 * TrayContext without its constructor by setting the fields it needs and then calling
 * InitializeComponent.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.TrayAgent.Tests
{
    /// <summary>
    /// Keeps every line logged through its channels.
    /// </summary>
    internal sealed class RecordingLoggingChannelFactory : ILoggingChannelFactory, ILoggingChannel
    {
        public ConcurrentQueue<string> Lines { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// Every owner gets the same instance, so all channels write into one Lines queue.
        /// </summary>
        public ILoggingChannel CreateChannel(Type owner) => this;

        /// <summary>
        /// The message is evaluated at once and the severity is dropped, so Lines holds only the
        /// texts.
        /// </summary>
        public void Log(Func<string> message, Severity severity = Severity.Informational) => Lines.Enqueue(message());

        /// <summary>
        /// The exception's type name is appended. For example, "Stop failed" with an IOException is
        /// recorded as "Stop failed IOException".
        /// </summary>
        public void LogException(Func<string> message, Exception exception) => Lines.Enqueue($"{message()} {exception.GetType().Name}");

        /// <summary>
        /// Matches a whole line exactly, polled through WaitUntil.
        /// </summary>
        public bool WaitFor(string line, int seconds = 30) => TestEnvironment.WaitUntil(() => Lines.Contains(line), seconds);
    }

    internal static class TestEnvironment
    {
        public const string ENTRYPOINT_PROCESSNAME = "Garlario.IoT.Client.EntryPoint";

        public static string NewTempDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Garlario.IoT.Client.TrayAgent.Tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Returns true as soon as the condition holds, including on the first check. It polls
        /// every 100 ms and returns false only when the deadline has passed and the condition was
        /// still false just before.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }

                Thread.Sleep(100);
            }

            return true;
        }

        /// <summary>
        /// A process named as the client host, so the tray's checks by process name find it: a copy of
        /// sleep (a program run by Mono is named after Mono, not after its assembly).
        /// </summary>
        public static Process StartEntryPointNamedProcess()
        {
            // Each call gets its own fresh directory, so the copy never meets an existing file.
            // The name has no extension.
            var file = Path.Combine(NewTempDirectory(), ENTRYPOINT_PROCESSNAME);
            File.Copy("/bin/sleep", file);
            // The copy sleeps 120 seconds. Callers end it earlier with Stop.
            return Process.Start(new ProcessStartInfo(file, "120") { UseShellExecute = false });
        }

        /// <summary>
        /// Runs the client host (ClientHost project) with the shutdown listener beside it; returns
        /// once its modules have started.
        /// </summary>
        public static Process StartClientHost()
        {
            var host = Process.Start(new ProcessStartInfo("mono",
                $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Garlario.IoT.Client.TrayAgent.Tests.ClientHost.exe")}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // ReadLine blocks until the host writes its first line, or returns null if the host
            // exits first. Anything other than "IoT Client started" stops the host and throws.
            var started = host.StandardOutput.ReadLine();
            if (started != "IoT Client started")
            {
                Stop(host);
                throw new InvalidOperationException($"Client host did not start: {started}");
            }

            return host;
        }

        public static void Stop(Process process)
        {
            if (!process.HasExited)
            {
                process.Kill();
            }

            // Waits without a limit after the kill.
            process.WaitForExit();
        }

        public static T GetField<T>(object target, string name)
        {
            // The field is always looked up on TrayContext itself, whatever the target's runtime
            // type. Invoke, by contrast, searches the target's own type.
            return (T)typeof(TrayContext).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static object Invoke(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        // A copy of TrayContext's constructor: the real one reaches a WPF dialog, which Mono cannot compile.
        public static TrayContext CreateTrayContext(ILoggingChannelFactory loggingFactory, object cleanupCallerClient, bool isAdministrator)
        {
            // No constructor and no field initializer runs, so every field starts at its default.
            // Only the fields set below get values.
            var trayContext = (TrayContext)FormatterServices.GetUninitializedObject(typeof(TrayContext));
            SetField(trayContext, "_lockObjectShuttingDown", new object());
            SetField(trayContext, "_status", true);
            SetField(trayContext, "_cleanupCallerClient", cleanupCallerClient);
            SetField(trayContext, "_loggingChannel", loggingFactory.CreateChannel(typeof(TrayContext)));
            SetField(trayContext, "_isAdministrator", isAdministrator);
            // Called only after the fields are set, so InitializeComponent sees them.
            Invoke(trayContext, "InitializeComponent");
            return trayContext;
        }

        private static void SetField(object target, string name, object value)
        {
            typeof(TrayContext).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}

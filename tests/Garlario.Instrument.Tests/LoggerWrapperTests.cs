/*
 * Checks three logging routes: the static Log falling back to the event log, the named pipe relay
 * writing to a pipe server hosted by the test, and the CID relay loading a driver from a
 * CIDDrivers folder beside the test binaries. The relay types are internal, so they are created
 * and called through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading.Tasks;
using Garlario.Core.Logging;
using Garlario.LoggerWrapper;
using Xunit;

namespace Garlario.Instrument.Tests
{
    /// <summary>Logging driver the driver manager finds in the CIDDrivers folder (a copy of this assembly).</summary>
    public class RecordingLoggingDriver : ILoggingDriver
    {
        /// <summary>
        /// Static, so the test can read what any instance logged; every access locks the list.
        /// </summary>
        public static readonly List<string> Lines = new List<string>();

        public void Log(string channel, string msgType, string msg, Severity severity)
        {
            lock (Lines)
                Lines.Add(channel + "|" + msgType + "|" + severity + "|" + msg);
        }
    }

    public class LoggerWrapperTests
    {
        private static object CreateRelay(string name)
        {
            Type type = typeof(Log).Assembly.GetType("Garlario.LoggerWrapper." + name, true);
            // The true argument allows a non-public parameterless constructor.
            return Activator.CreateInstance(type, true);
        }

        private static void Call(object relay, string method, params object[] args)
        {
            // The overload is picked from the runtime types of the arguments, so every argument
            // must be non-null.
            Type[] types = Array.ConvertAll(args, a => a.GetType());
            relay.GetType().GetMethod(method, types).Invoke(relay, args);
        }

        [Fact]
        public void StaticLogFallsBackToEventLogWhichWritesTheEntry()
        {
            string store = Path.Combine(Path.GetTempPath(), "evlog-" + Guid.NewGuid());
            // Mono's EventLog reads this variable; "local:" plus a folder stores entries as files
            // there, which the test then searches.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + store);
            try
            {
                // no CIDDrivers folder and no logging service here: the event log is chosen
                Assert.Equal("Event Viewer", Log.LogArea);
                var channel = new ChannelConfig { ChannelName = "Instrument/Tests" };
                Log.LogError("event log line", channel);

                string[] entries = Directory.GetFiles(store, "*", SearchOption.AllDirectories);
                Assert.Contains(entries, f => File.ReadAllText(f).Contains("event log line"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }

        [Fact]
        public void NamedPipeRelayWritesTheLineToTheLoggingServerPipe()
        {
            string pipeName = "GarlarioLogTest" + Guid.NewGuid().ToString("N");
            // A fresh pipe name per run keeps repeated or parallel runs from meeting the same
            // server.
            Garlario.Logging.NamedPipe.Client.Net.Logger.PipeName = pipeName;
            using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte))
            {
                // WaitForConnection blocks until the relay connects, so it runs on another task;
                // ReadToEnd returns once the client closes its end.
                Task<string> received = Task.Run(() =>
                {
                    server.WaitForConnection();
                    return new StreamReader(server).ReadToEnd();
                });
                object relay = CreateRelay("NamedPipeLogRelay");
                Call(relay, "LogWarn", "pipe line", new ChannelConfig { ChannelName = "Instrument/Tests" });

                // A relay that never connects or never closes fails the test after five seconds
                // instead of hanging it.
                Assert.True(received.Wait(5000));
                Assert.Contains("Garlario/Instrument/Tests", received.Result);
                Assert.Contains("pipe line", received.Result);
            }
        }

        [Fact]
        public void CidRelayWritesThroughTheSingleLoggingDriverFound()
        {
            Assert.NotNull(Log.LogArea); // the static choice is made before a CIDDrivers folder exists
            string drivers = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CIDDrivers");
            Directory.CreateDirectory(drivers);
            try
            {
                // Copying this assembly makes RecordingLoggingDriver the one ILoggingDriver in the
                // folder; overwrite allows reruns.
                File.Copy(typeof(RecordingLoggingDriver).Assembly.Location,
                    Path.Combine(drivers, Path.GetFileName(typeof(RecordingLoggingDriver).Assembly.Location)), true);
                object relay = CreateRelay("CIDLogRelay");
                Call(relay, "LogInfo", "cid line", new ChannelConfig { ChannelName = "Instrument/Tests" });

                lock (RecordingLoggingDriver.Lines)
                    Assert.Contains("Garlario/Instrument/Tests|GeneralMessage|Info|cid line", RecordingLoggingDriver.Lines);
            }
            finally
            {
                Directory.Delete(drivers, true);
            }
        }
    }
}

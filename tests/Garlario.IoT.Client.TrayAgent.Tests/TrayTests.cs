using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.PipeService;
using Garlario.IoT.Client.ShutdownCaller;
using Xunit;
using static Garlario.IoT.Client.TrayAgent.Tests.TestEnvironment;

namespace Garlario.IoT.Client.TrayAgent.Tests
{
    /// <summary>
    /// The tray's jobs (run under xvfb-run, the tray icon is a WinForms NotifyIcon).
    /// </summary>
    public class TrayTests
    {
        /// <summary>
        /// The tray asks the notification pipe on a timer only while a process named like the
        /// client's entry point runs. Without such a process it turns red with "service is not
        /// running", whatever the pipe would answer.
        /// </summary>
        [Fact]
        public void TrayTurnsGreenOnOkAndRedOnFailedOrNoAnswerFromTheNotificationPipe()
        {
            var logging = new RecordingLoggingChannelFactory();
            // This is the process the tray looks for by name. Without it the pipe's OK or FAILED
            // answer is never read.
            var entryPoint = StartEntryPointNamedProcess();
            NamedPipeService pipeService = null;
            TrayRunner trayRunner = null;
            try
            {
                pipeService = new NamedPipeService(logging) { IoTHubIsConnected = true };
                var trayContext = CreateTrayContext(logging, null, false);
                trayRunner = new TrayRunner(trayContext, logging);

                // The context starts red and only turns green after the timer's first poll gets
                // OK.
                Assert.False(GetField<bool>(trayContext, "_status"));
                trayRunner.InitializeTimer();

                Assert.True(WaitUntil(() => GetField<bool>(trayContext, "_status"), 15), "green on OK");

                // Changing the flag on the live service alters its next answer without reopening
                // the pipe.
                pipeService.RunFailed = true;
                Assert.True(WaitUntil(() => !GetField<bool>(trayContext, "_status"), 15), "red on FAILED");
                Assert.Contains("Tray set to red: Received message that last run failed.", logging.Lines);

                pipeService.RunFailed = false;
                Assert.True(WaitUntil(() => GetField<bool>(trayContext, "_status"), 15), "green again");

                // no answer: the connection attempt times out after 10 s
                pipeService.Dispose();
                // The wait has to be longer than the 10 s connection timeout, or the test ends
                // before the attempt gives up.
                Assert.True(WaitUntil(() => !GetField<bool>(trayContext, "_status"), 20), "red without answer");
                Assert.True(logging.Lines.Contains("Tray set to red: Could not connect to IoT Client."), string.Join(" | ", logging.Lines));
            }
            finally
            {
                // The runner is disposed first so its timer stops polling before the pipe and the
                // client process are gone.
                trayRunner?.Dispose();
                pipeService?.Dispose();
                Stop(entryPoint);
            }
        }

        /// <summary>
        /// No entry point process is started here. The tray must turn red even though a pipe is
        /// there that would answer OK.
        /// </summary>
        [Fact]
        public void TrayIsRedWhileNoClientProcessRuns()
        {
            var logging = new RecordingLoggingChannelFactory();
            var pipeService = new NamedPipeService(logging) { IoTHubIsConnected = true };
            var trayContext = CreateTrayContext(logging, null, false);
            var trayRunner = new TrayRunner(trayContext, logging);
            try
            {
                // green first, from a moment a client process ran
                trayContext.SetGreen();
                // The timer starts after the forced green, so the change to red comes from the
                // poll and not from the initial state.
                trayRunner.InitializeTimer();

                Assert.True(WaitUntil(() => !GetField<bool>(trayContext, "_status"), 10));
                Assert.Contains("Tray set to red: IoT Client service is not running.", logging.Lines);
            }
            finally
            {
                trayRunner.Dispose();
                pipeService.Dispose();
            }
        }

        [Fact]
        public void MenuStartsTheConfigurationToolWithTabAndAdminArguments()
        {
            // The tool is started from the tray's folder; a script stands in for the WPF tool and
            // writes down its arguments.
            var trayFolder = Path.GetDirectoryName(typeof(TrayContext).Assembly.Location);
            // The tray starts the tool by this file name from its own folder. A shell script under
            // that name records the arguments it receives.
            var tool = Path.Combine(trayFolder, "Garlario.IoT.Client.ConfigurationTool.exe");
            var argumentsFile = Path.Combine(NewTempDirectory(), "arguments");
            File.WriteAllText(tool, $"#!/bin/sh\necho \"$@\" > '{argumentsFile}'\n");
            // Without the execute bit the start fails and no arguments file is ever written.
            Process.Start("chmod", $"+x \"{tool}\"").WaitForExit();
            try
            {
                var logging = new RecordingLoggingChannelFactory();
                var trayContext = CreateTrayContext(logging, null, true);

                Invoke(trayContext, "OpenConfigurationToolWindow", 4);

                // The tool runs in its own process, so the file is polled until it has content
                // rather than read at once.
                Assert.True(WaitUntil(() => File.Exists(argumentsFile) && File.ReadAllText(argumentsFile).Length > 0, 10));
                // The tab number and the admin flag the context was created with (true) arrive as
                // two space-separated arguments.
                Assert.Equal("4 True", File.ReadAllText(argumentsFile).Trim());
                trayContext.Dispose();
            }
            finally
            {
                // The script sits in the tray's build folder, so it has to go even when an
                // assertion fails.
                File.Delete(tool);
            }
        }

        [Fact]
        public void MenuStopsARunningClientThroughTheCleanupCaller()
        {
            var logging = new RecordingLoggingChannelFactory();
            var entryPoint = StartEntryPointNamedProcess();
            Process clientHost = null;
            try
            {
                // The client host answers the shutdown request and exits with 0 on its own, so no
                // forced kill may appear in the log.
                clientHost = StartClientHost();
                var trayContext = CreateTrayContext(logging, new CleanupCallerClient(logging), true);

                Invoke(trayContext, "StopIoTClient");

                Assert.True(clientHost.WaitForExit(10000), "client host ended");
                Assert.Equal(0, clientHost.ExitCode);
                Assert.Equal("IoT Client stopped.", clientHost.StandardOutput.ReadLine());
                // The stop runs in the background. The flag is cleared only once the whole stop
                // has ended.
                Assert.True(WaitUntil(() => !GetField<bool>(trayContext, "_shuttingDown"), 10));
                Assert.Contains("IoT client accepted the shutdown request.", logging.Lines);
                Assert.DoesNotContain(logging.Lines, l => l.Contains("Forcing shutdown"));
                trayContext.Dispose();
            }
            finally
            {
                if (clientHost != null) Stop(clientHost);
                Stop(entryPoint);
            }
        }

        [Fact]
        public void MenuKillsTheClientProcessesByNameWhenTheClientDoesNotAnswer()
        {
            var logging = new RecordingLoggingChannelFactory();
            // Only a process with the entry point's name runs, and nothing answers the cleanup
            // caller. The request times out and the tray falls back to killing by name.
            var entryPoint = StartEntryPointNamedProcess();
            try
            {
                var trayContext = CreateTrayContext(logging, new CleanupCallerClient(logging), true);

                Invoke(trayContext, "StopIoTClient");

                Assert.True(logging.WaitFor("An error occurred when trying to shutdown IoT Client. Forcing shutdown. TimeoutException", 15), string.Join(" | ", logging.Lines));
                // The kill goes through cmd.exe taskkill, which is not there outside Windows: the
                // attempt for the running client shows it was found by name.
                Assert.True(logging.WaitFor("Cannot kill process Garlario.IoT.Client.EntryPoint Win32Exception", 10), string.Join(" | ", logging.Lines));
                // then the IC server and the live data proxy, by the name of 042's assembly
                Assert.True(WaitUntil(() => logging.Lines.Any(l => l.EndsWith("Garlario.IoT.Client.LiveData.WcfProxy not running.") || l.StartsWith("Cannot kill process Garlario.IoT.Client.LiveData.WcfProxy ")), 10), string.Join(" | ", logging.Lines));
                // The flag must clear even though every kill failed.
                Assert.True(WaitUntil(() => !GetField<bool>(trayContext, "_shuttingDown"), 5));
                trayContext.Dispose();
            }
            finally
            {
                Stop(entryPoint);
            }
        }

        [Fact]
        public void MenuStopDoesNothingWithoutAClientProcess()
        {
            var logging = new RecordingLoggingChannelFactory();
            var cleanupCallerClient = new CleanupCallerClient(logging);
            var trayContext = CreateTrayContext(logging, cleanupCallerClient, true);

            Invoke(trayContext, "StopIoTClient");

            // With no process by that name, the stop returns before the shutdown starts, so the
            // flag is never raised.
            Assert.Contains("No process with name Garlario.IoT.Client.EntryPoint found", logging.Lines);
            Assert.False(GetField<bool>(trayContext, "_shuttingDown"));
            trayContext.Dispose();
        }
    }
}

/*
 * Stops and starts the IoT client processes. Stop first checks whether any of three known
 * processes is running by name. If one is, it asks the cleanup client to shut the client down, and
 * only when that call times out does it kill each process by name in turn. Start launches a given
 * executable hidden, through the shell, from its own folder. The class owns a named pipe client
 * stream, which is created in the constructor and released on Dispose.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Garlario.IoT.Client.ShutdownCaller;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool;
public class IoTRestarter : IRestarter, IDisposable
{
    private readonly ICleanupCallerClient _cleanupClient;
    private readonly NamedPipeClientStream _namedPipeClientStream;
    private readonly ILoggingChannel _loggingChannel;
    private const string ENTRY_POINT_PROCESS_NAME = "Garlario.IoT.Client.EntryPoint";
    private const string IC_SERVER_PROCESS_NAME = "Garlario.IoT.Client.IC.Server";
    private const string WCF_PROXY_PROCESS_NAME = "Garlario.IoT.Client.LiveData.WcfProxy";

    public IoTRestarter(ILoggingChannelFactory channelFactory, ICleanupCallerClient cleanupClient)
    {
        _cleanupClient = cleanupClient;
        _loggingChannel = channelFactory.CreateChannel(typeof(IoTRestarter));
        // The stream is created here but not connected; "." means the local machine.
        _namedPipeClientStream = new NamedPipeClientStream(".", "notificationPipe", PipeDirection.In, PipeOptions.Asynchronous);
    }

    public void Stop()
    {
        // Nothing is done when none of the three processes is running.
        if (!AnyIoTProcessRunning()) return;

        try
        {
            _cleanupClient.ShutdownIoTClient();
        }
        catch (TimeoutException)
        {
            // Only a timeout leads to the forced kill; any other exception from the shutdown call
            // reaches the caller.
            KillAllProcesses();
        }
    }

    private void KillAllProcesses()
    {
        try
        {
            // Kills run in this order. A failure on one process skips the remaining ones, because
            // the thrown InvalidOperationException leaves the try block and is only logged.
            KillProcess(ENTRY_POINT_PROCESS_NAME);
            KillProcess(IC_SERVER_PROCESS_NAME);
            KillProcess(WCF_PROXY_PROCESS_NAME);
        }
        catch (InvalidOperationException ex)
        {
            _loggingChannel.LogException(() => "Could not able to kill the processes", ex);
        }
    }

    private static bool AnyIoTProcessRunning()
    {
        return Process.GetProcessesByName(ENTRY_POINT_PROCESS_NAME).Any() ||
               Process.GetProcessesByName(IC_SERVER_PROCESS_NAME).Any() ||
               Process.GetProcessesByName(WCF_PROXY_PROCESS_NAME).Any();
    }

    public void Start(string exePath)
    {
        var process = new Process();
        var startInfo = process.StartInfo;
        var workingDirectory = Path.GetDirectoryName(exePath);
        // The working directory is set only when the path has a directory part; a bare file name
        // keeps the default.
        if (workingDirectory != null)
        {
            startInfo.WorkingDirectory = workingDirectory;
        }
        startInfo.UseShellExecute = true;            
        startInfo.FileName = exePath;                
        startInfo.WindowStyle = ProcessWindowStyle.Hidden;
        process.StartInfo = startInfo;
        process.Start();
    }

    private void KillProcess(string processName)
    {
        // Waits three seconds before each lookup, so a full kill pass takes at least nine seconds.
        // A process that exits during the wait is logged as exited.
        Thread.Sleep(3000);
        var processes = Process.GetProcessesByName(processName);

        if (!processes.Any())
        {
            _loggingChannel.Log(() => processName + " exited");
            return;
        }

        foreach (var process in processes)
        {
            try
            {
                process.Kill();
                _loggingChannel.Log(() => processName + " process killed", Severity.Debug);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Cannot kill process " + processName, ex);
                // The caught exception is logged here and replaced, so KillAllProcesses only ever
                // sees InvalidOperationException.
                throw new InvalidOperationException("Could not able to kill the process");
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private bool _alreadyDisposed;
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        // Repeated Dispose calls release the pipe only once.
        if (_alreadyDisposed)
        {
            return;
        }

        _alreadyDisposed = true;

        _namedPipeClientStream?.Dispose();
    }
}

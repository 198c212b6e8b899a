using System;
using System.IO;
using System.IO.Pipes;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.PipeService
{
  /// <summary>
  /// Serves one pipe client at a time and re-arms the wait after each, so the tray helper can poll
  /// the state by connecting repeatedly.
  /// </summary>
  public class NamedPipeService : INamedPipeService, IDisposable
  {
    public bool RunFailed { get; set; } = false;
    public bool IoTHubIsConnected { get; set; } = false;

    private readonly NamedPipeServerStream _pipeServer;
    private bool _alreadyDisposed = false;
    private readonly ILoggingChannel _loggingChannel;
    public NamedPipeService(ILoggingChannelFactory loggingChannelFactory)
    {
      _loggingChannel = loggingChannelFactory.CreateChannel(typeof(NamedPipeService));
      // Max one server instance, so a second listener with this pipe name cannot be created while
      // this one exists.
      // Byte mode: the one-line answer needs no message framing, and Mono on Unix has no Message mode.
      _pipeServer = new NamedPipeServerStream("notificationPipe", PipeDirection.Out, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
      _pipeServer.BeginWaitForConnection(NotifyTrayAgent, "Pipe for state notification");
    }

    private void NotifyTrayAgent(IAsyncResult result)
    {
      // The pending wait ends when the service is disposed; Mono on Unix then throws a
      // NullReferenceException from EndWaitForConnection, which would take the process down.
      if (_alreadyDisposed)
      {
        return;
      }

      try
      {
        _pipeServer.EndWaitForConnection(result);

        // Write data to the pipe
        StreamWriter writer = new StreamWriter(_pipeServer);
        // Both flags must agree for OK; a connected hub with a failed run still reports FAILED.
        writer.WriteLine(IoTHubIsConnected && ! RunFailed ? "OK" : "FAILED");
        writer.Flush();
      }
      catch (ArgumentNullException argumentNullException)
      {
        _loggingChannel.LogException(() => "ArgumentNullException: " + argumentNullException.ParamName + " was null. " + argumentNullException.Message, argumentNullException);
      }
      catch (ArgumentException argumentException)
      {
        _loggingChannel.LogException(() => "ArgumentException: " + argumentException.ParamName + " is invalid. " + argumentException.Message, argumentException);
      }
      catch (ObjectDisposedException objectDisposedException)
      {
        _loggingChannel.LogException(() => "ObjectDisposedException: " + objectDisposedException.ObjectName + " was disposed. " + objectDisposedException.Message, objectDisposedException);
      }
      catch (IOException ioException)
      {
        _loggingChannel.LogException(() => "IOException: " + ioException.Message, ioException);
      }
      finally
      {
        // Runs even after a failed write, so the server is always freed and re-armed for the next
        // connection.
        DisconnectPipeServer();
      }
    }

    private void DisconnectPipeServer()
    {
      try
      {
        // Blocks until the client has read the line, so disconnecting cannot discard unread data.
        // Windows only: Mono on Unix does not support it, and a closed socket keeps its sent data.
        if (Environment.OSVersion.Platform == PlatformID.Win32NT) _pipeServer.WaitForPipeDrain();

        if (_pipeServer.IsConnected)
        {
          _pipeServer.Disconnect();
        }

        // Restart the wait for next connection
        _pipeServer.BeginWaitForConnection(NotifyTrayAgent, "Pipe for state notification");
      }
      catch (ObjectDisposedException objectDisposedException)
      {
        _loggingChannel.LogException(() => "ObjectDisposedException in finally: " + objectDisposedException.ObjectName + " was disposed. " + objectDisposedException.Message, objectDisposedException);
      }
      catch (IOException ioException)
      {
        _loggingChannel.LogException(() => "IOException in finally: " + ioException.Message, ioException);
      }
    }

    public void Dispose()
    {
      // Repeated Dispose calls are ignored.
      if (_alreadyDisposed)
      {
        return;
      }
      _alreadyDisposed = true;

      _pipeServer.Close();
      _pipeServer.Dispose();
    }
  }
}

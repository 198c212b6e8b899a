/*
 * Polls the EntryPoint status every two seconds. Each tick disables the timer and turns the tray
 * red if EntryPoint is not running. Otherwise it connects as a client to the local named pipe
 * notificationPipe and reads one line to choose red or green. It then re-enables the timer, so
 * polls never overlap. A System.Timers.Timer runs the handler on thread-pool threads. Dispose
 * releases the tray context and the most recent pipe stream.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Timers;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.TrayAgent
{
    public class TrayRunner : IDisposable
    {
        private readonly TrayContext _trayContext;
        private NamedPipeClientStream _namedPipeClientStream;
        private readonly ILoggingChannel _logChannel;
        private bool _alreadyDisposed;
        private readonly System.Timers.Timer _namedPipeTimer;
        private const int NamedPipeTimerInterval = 2000;

        public TrayRunner(TrayContext trayContext, ILoggingChannelFactory loggingFactory)
        {
            _trayContext = trayContext;
            _logChannel = loggingFactory.CreateChannel(typeof(TrayRunner));
            _namedPipeTimer = new System.Timers.Timer();
        }
        /// <summary>
        /// Call once: each call subscribes the handler again, and a second subscription would run
        /// two checks per tick.
        /// </summary>
        public void InitializeTimer()
        {
            _namedPipeTimer.Elapsed += OnTimedEvent;
            _namedPipeTimer.Interval = NamedPipeTimerInterval;

            _namedPipeTimer.Enabled = true;
        }

        /// <summary>
        /// Also disposes the TrayContext it was given, so the runner owns it once Dispose is
        /// called.
        /// </summary>
        public void Dispose()
        {
            if (_alreadyDisposed)
            {
                return;
            }

            _alreadyDisposed = true;

            _trayContext?.Dispose();
            _namedPipeClientStream?.Dispose();
        }

        private void WaitForClientStatus()
        {
            // A new stream is made on each poll; the field only keeps the latest one for Dispose.
            _namedPipeClientStream = new NamedPipeClientStream(".", "notificationPipe",
                PipeDirection.In, PipeOptions.Asynchronous);

            if(!_namedPipeClientStream.IsConnected)
            {
                // Waits up to 10,000 ms. If no server answers, Connect throws TimeoutException,
                // and OnTimedEvent catches it and sets the tray red.
                _namedPipeClientStream.Connect((int) TimeSpan.FromSeconds(10).TotalMilliseconds);
            }
                   

            if (_namedPipeClientStream.IsConnected)
            {
                // Disposing the reader also closes the pipe stream at the end of the poll.
                using var sr = new StreamReader(_namedPipeClientStream);
                string temp;
                // Only the first line is used because of the break below. "FAILED" turns the tray
                // red and any other text turns it green. A stream that ends without a line leaves
                // the colour unchanged.
                while ((temp = sr.ReadLine()) != null)
                {
                    switch (temp)
                    {
                        case "FAILED":
                            _trayContext.SetRed("Received message that last run failed.");
                            _logChannel.Log(() => "Received message that last run failed.");
                            break;

                        default:
                            _trayContext.SetGreen("Received message that last run was successful.");
                            _logChannel.Log(() => "Received message that last run was successful.");
                            break;
                    }
                    break;
                }
            }
            else
            {
                _trayContext.SetRed("Could not establish a connection to the named pipe server.");
                _logChannel.Log(() => "Could not establish a connection to the named pipe server.");
            }
        }

        private bool ServiceIsStopped()
        {
            try
            {
                return !TrayContext.IsServiceRunning();
            }
            catch (Exception e)
            {
                _logChannel.LogException(() => "Error getting service status Message", e);
                // A failed process check counts as stopped, so the tray goes red.
                return true;
            }
        }

        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Disabled while working, because one poll can block for up to 10 s in Connect, far
            // beyond the 2 s interval.
            _namedPipeTimer.Enabled = false;
            if (ServiceIsStopped())
            {
                _trayContext.SetRed("IoT Client service is not running.");
            }
            else
            {
                try
                {
                    WaitForClientStatus();
                }
                catch (Exception exc)
                {
                    _trayContext.SetRed("Could not connect to IoT Client.");
                    _logChannel.LogException(() => "Connection problem between IoT Client and tray agent.", exc);
                }
            }

            _namedPipeTimer.Enabled = true;
        }
    }
}

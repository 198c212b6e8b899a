/*
 * Wraps a NamedPipeClientStream to the local machine and records the last step taken in _state.
 * Connect must run before Write, WriteBytes or Read. When a step fails it sets Broken, and I/O and
 * timeout failures are rethrown as InterProcessIOException. Write encodes text and sends it
 * through WriteBytes, and Read collects bytes until a terminator arrives or the stream ends.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

using Garlario.PipeComm.InterProcessComm;

namespace Garlario.PipeComm.NamedPipes
{
    /// <summary>
    /// Client end of a local named pipe in byte mode. Text goes out in the system's default
    /// encoding; a reply is read up to and including its NUL terminator, or until the server
    /// closes the pipe.
    /// </summary>
    public class ClientPipeConnection : IInterProcessConnection
    {
        /// <summary>Milliseconds to wait for the server when connecting.</summary>
        public static int ConnectTimeout = 1000;

        private readonly string _pipeName;
        private NamedPipeClientStream _pipe;
        /// <summary>
        /// Stays NotSet until Connect runs. GetState may later report Broken even when no call has
        /// failed.
        /// </summary>
        private InterProcessConnectionState _state = InterProcessConnectionState.NotSet;

        public ClientPipeConnection(string pipeName)
        {
            _pipeName = pipeName;
        }

        public void Connect()
        {
            try
            {
                _state = InterProcessConnectionState.Creating;
                // "." is the local machine, and InOut lets the same pipe both send and receive.
                _pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut);
                _state = InterProcessConnectionState.ConnectingToListener;
                // Waits at most ConnectTimeout milliseconds; that static value is shared by every
                // connection.
                _pipe.Connect(ConnectTimeout);
                _state = InterProcessConnectionState.ConnectedToServer;
            }
            catch (Exception ex)
            {
                _state = InterProcessConnectionState.Broken;
                // Timeouts and I/O errors become InterProcessIOException, while any other
                // exception keeps its type after the state is set to Broken.
                if (ex is TimeoutException || ex is IOException)
                    throw new InterProcessIOException("Could not connect to pipe " + _pipeName + ": " + ex.Message, ex);
                throw;
            }
        }

        public void Write(string text)
        {
            WriteBytes(Encoding.Default.GetBytes(text));
        }

        public void WriteBytes(byte[] bytes)
        {
            try
            {
                _state = InterProcessConnectionState.Writing;
                _pipe.Write(bytes, 0, bytes.Length);
                // Flush pushes the bytes out before the state reports WroteData.
                _pipe.Flush();
                _state = InterProcessConnectionState.WroteData;
            }
            catch (IOException ex)
            {
                _state = InterProcessConnectionState.Broken;
                throw new InterProcessIOException("Could not write to pipe " + _pipeName + ": " + ex.Message, ex);
            }
        }

        public string Read()
        {
            MemoryStream received = new MemoryStream();
            byte[] buffer = new byte[4096];
            try
            {
                _state = InterProcessConnectionState.Reading;
                while (true)
                {
                    // A read that returns 0 means the server closed its end.
                    int count = _pipe.Read(buffer, 0, buffer.Length);
                    if (count == 0)
                        break;
                    received.Write(buffer, 0, count);
                    // Stops after the chunk that holds a NUL, and the NUL plus any bytes after it
                    // in that chunk stay in the result. Example: the server sends O, K and a NUL
                    // byte; three bytes come back and the returned string ends with the NUL
                    // character.
                    if (Array.IndexOf(buffer, (byte)0, 0, count) >= 0)
                        break;
                }
            }
            catch (IOException ex)
            {
                _state = InterProcessConnectionState.Broken;
                throw new InterProcessIOException("Could not read from pipe " + _pipeName + ": " + ex.Message, ex);
            }
            // No bytes at all means the server closed the pipe before replying.
            if (received.Length == 0)
            {
                _state = InterProcessConnectionState.Broken;
                throw new InterProcessIOException("Pipe " + _pipeName + " was closed by the server");
            }
            _state = InterProcessConnectionState.ReadData;
            return Encoding.Default.GetString(received.ToArray());
        }

        public void Close()
        {
            _state = InterProcessConnectionState.Closing;
            // Close also works before Connect, when no pipe exists yet.
            if (_pipe != null)
                _pipe.Close();
            _state = InterProcessConnectionState.Closed;
        }

        public InterProcessConnectionState GetState()
        {
            // A pipe that has lost its connection reads as Broken, unless it was closed through
            // Close.
            if (_pipe != null && !_pipe.IsConnected && _state != InterProcessConnectionState.Closed)
                _state = InterProcessConnectionState.Broken;
            return _state;
        }

        public void Dispose()
        {
            Close();
        }
    }
}

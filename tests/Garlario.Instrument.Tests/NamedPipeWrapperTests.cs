/*
 * Plays the server side of the command pipe. EvowarePipePart serves one client on a background
 * thread, collects each NUL-terminated command and answers from a fixed reply table. Meanwhile the
 * test calls the static wrapper methods and checks the parsed results and the exact commands sent.
 * After disposal the same wrapper call must throw, and the pipe must be reported unreachable.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using Garlario.NamedPipe;
using Xunit;

namespace Garlario.Instrument.Tests
{
    /// <summary>
    /// The pipe part of EVOware: answers NUL-terminated commands on the pipe "EVOware" with the
    /// replies given per command.
    /// </summary>
    internal sealed class EvowarePipePart : IDisposable
    {
        private readonly Dictionary<string, string> _replies;
        private readonly Thread _thread;
        private volatile bool _stopped;
        private NamedPipeServerStream _pipe;
        /// <summary>
        /// Written by the serving thread under a lock and read by the test after disposal.
        /// </summary>
        public readonly List<string> Commands = new List<string>();

        public EvowarePipePart(Dictionary<string, string> replies)
        {
            _replies = replies;
            // At most one server instance, so one client connection is served.
            _pipe = new NamedPipeServerStream("EVOware", PipeDirection.InOut, 1, PipeTransmissionMode.Byte);
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        private void Serve()
        {
            try
            {
                _pipe.WaitForConnection();
                var command = new StringBuilder();
                int b;
                // One byte at a time: bytes before a NUL build the command, and the NUL ends it
                // and triggers the reply.
                while (!_stopped && (b = _pipe.ReadByte()) >= 0)
                {
                    if (b != 0)
                    {
                        command.Append((char)b);
                        continue;
                    }
                    lock (Commands)
                        Commands.Add(command.ToString());
                    // A command missing from the table throws KeyNotFoundException, which the
                    // catch below absorbs, and serving ends.
                    byte[] reply = Encoding.ASCII.GetBytes(_replies[command.ToString()] + "\0");
                    _pipe.Write(reply, 0, reply.Length);
                    _pipe.Flush();
                    command.Clear();
                }
            }
            catch (Exception)
            {
                // pipe closed by Dispose
            }
        }

        public void Dispose()
        {
            _stopped = true;
            _pipe.Dispose();
            // Waits at most two seconds for the serving thread to end.
            _thread.Join(2000);
        }
    }

    public class NamedPipeWrapperTests
    {
        [Fact]
        public void CommandsGoOutAndEachReplyKindIsParsedThenADownPipeIsReported()
        {
            var replies = new Dictionary<string, string>
            {
                { "GetStatus;7", "0;IDLE" },
                { "GetStatus;8", "11" },
                { "GET_VERSION", "0;Version 2, 5;STD" },
                { "SetDoorlocks;1", "0" },
            };
            using (var evoware = new EvowarePipePart(replies))
            {
                string state;
                int code;
                // Reply "0;IDLE": the leading 0 is the OK code and the text after the semicolon is
                // the state.
                Assert.True(EVOwareNamedPipeWrapper.GetScriptState(7, out state, out code));
                Assert.Equal("IDLE", state);
                Assert.Equal(NamedPipeReturnCodes.OK, (NamedPipeReturnCodes)code);

                // A reply holding only a code, 11, gives false together with that code.
                Assert.False(EVOwareNamedPipeWrapper.GetScriptState(8, out state, out code));
                Assert.Equal(NamedPipeReturnCodes.ScriptNotActive, (NamedPipeReturnCodes)code);

                string version;
                bool isStandard;
                Assert.True(EVOwareNamedPipeWrapper.GetEVOWareVersion(out version, out isStandard));
                // "0;Version 2, 5;STD" is expected as version "2.5" and isStandard true.
                Assert.Equal("2.5", version);
                Assert.True(isStandard);

                Assert.True(EVOwareNamedPipeWrapper.SetDoorLocks(true, out code));
                Assert.True(EVOwareNamedPipeWrapper.IsPipeAccessible());
                Assert.Equal(new[] { "GetStatus;7", "GetStatus;8", "GET_VERSION", "SetDoorlocks;1" }, evoware.Commands);
            }

            // EVOware gone: the command fails after its retries and the pipe is reported down
            Assert.Throws<NamedPipeException>(() => EVOwareNamedPipeWrapper.ContactNamedPipe("GET_VERSION"));
            Assert.False(EVOwareNamedPipeWrapper.IsPipeAccessible());
        }
    }
}

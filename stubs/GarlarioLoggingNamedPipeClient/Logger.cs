// Stand-in for the Garlario NamedPipe Logging Server 2.3 client (Garlario.Logging.NamedPipe.Client.NET.Helper):
// each Log call connects to the logging server's named pipe (byte mode) and writes one line
// "severity<TAB>channel<TAB>msgType<TAB>message"; a server that does not answer drops the line.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace Garlario.Logging.NamedPipe.Client.Net
{
    public enum MsgSeverity
    {
        Debug,
        Information,
        Critical,
        Exception
    }

    public static class Logger
    {
        /// <summary>Name of the logging server's pipe.</summary>
        public static string PipeName = "Garlario.Logging.NamedPipe";

        /// <summary>Milliseconds to wait for the server.</summary>
        public static int ConnectTimeout = 1000;

        public static void Log(string channel, string msgType, MsgSeverity severity, string msg)
        {
            string line = severity + "\t" + channel + "\t" + msgType + "\t"
                + (msg ?? "").Replace("\r", "").Replace("\n", "&lf;") + "\n";
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    pipe.Connect(ConnectTimeout);
                    byte[] bytes = Encoding.UTF8.GetBytes(line);
                    pipe.Write(bytes, 0, bytes.Length);
                    pipe.Flush();
                }
            }
            catch (TimeoutException)
            {
            }
            catch (IOException)
            {
            }
        }
    }
}

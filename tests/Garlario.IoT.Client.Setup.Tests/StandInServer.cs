/*
 * Runs one of the stub servers as a child dotnet process at a free loopback address and hands back
 * that address. Start picks the port, launches the DLL that FindDll locates under a stubs folder,
 * and polls the address until it answers, the deadline passes or the process exits. Dispose kills
 * the process if it is still running and waits for it to end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Garlario.IoT.Client.Setup.Tests
{
    /// <summary>
    /// A net10.0 stand-in server of stubs/ run with "dotnet &lt;dll&gt;" until disposed.
    /// </summary>
    internal sealed class StandInServer : IDisposable
    {
        private readonly Process _process;

        private StandInServer(Process process, string address)
        {
            _process = process;
            Address = address;
        }

        public string Address { get; }

        public static int FreeLoopbackPort()
        {
            // Port 0 makes the OS pick a free port. The listener is stopped again at once, and
            // only the number is returned, for the caller to bind later.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the stand-in at a free loopback address and returns once it answers there.
        /// </summary>
        public static StandInServer Start(string name, string arguments = "")
        {
            var address = $"http://127.0.0.1:{FreeLoopbackPort()}";
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{FindDll(name)}\" --urls {address} {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // The empty handlers with BeginOutputReadLine/BeginErrorReadLine keep reading the
            // redirected streams, so the server cannot stall on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            var server = new StandInServer(process, address);
            using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
            {
                var until = DateTime.UtcNow.AddSeconds(60);
                while (true)
                {
                    try
                    {
                        // Any HTTP response counts as ready, since GetAsync does not throw on an
                        // error status. The filter retries every 200 ms while the 60-second
                        // deadline lasts and the process is alive. After that the exception
                        // escapes to the caller.
                        http.GetAsync(address).Wait();
                        return server;
                    }
                    catch (Exception) when (DateTime.UtcNow < until && !process.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
        }

        private static string FindDll(string name)
        {
            var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries until a folder contains stubs/<name>. If none does,
            // the path falls back to "." relative to the working folder.
            while (directory != null && !Directory.Exists(Path.Combine(directory.FullName, "stubs", name)))
            {
                directory = directory.Parent;
            }

            var bin = Path.Combine(directory?.FullName ?? ".", "stubs", name, "bin");
            // Only a DLL with a matching .runtimeconfig.json is a runnable build output. The
            // newest one by write time is taken, and First throws if none is found.
            return Directory.GetFiles(bin, name + ".dll", SearchOption.AllDirectories)
                .Where(f => File.Exists(Path.ChangeExtension(f, ".runtimeconfig.json")))
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
            }

            // Waits at most 10 seconds for the killed or already exited process before releasing
            // it.
            _process.WaitForExit(10000);
            _process.Dispose();
        }
    }
}

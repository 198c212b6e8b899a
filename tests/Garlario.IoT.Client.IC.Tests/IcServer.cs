/*
 * Runs the IC server test build as a separate dotnet process and talks to its tester HTTP
 * endpoints. Start launches the newest build found by OutputDirectory and blocks until the
 * package-statuses endpoint answers. Attach waits the same way on a server some other process
 * launched. Stream repeats a tester request until it reports an open client stream. Stop and
 * Dispose kill a process started here, and all calls share one static HttpClient.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace Garlario.IoT.Client.IC.Tests
{
    /// <summary>
    /// The stand-in IC server (stubs/Garlario.IoT.Client.IC.Server, net10.0) and its tester endpoints.
    /// </summary>
    internal sealed class IcServer : IDisposable
    {
        /// <summary>
        /// Shared by all instances. The 10-second timeout bounds each request made by
        /// WaitUntilListening, Stream and PackageStatuses.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private Process _process;

        public Uri Address { get; }

        private IcServer(Uri address)
        {
            Address = address;
        }

        /// <summary>
        /// The folder of the stand-in's newest build output (bin/&lt;configuration&gt;/net10.0).
        /// </summary>
        public static string OutputDirectory
        {
            get
            {
                // The project folder comes from assembly metadata. Single throws unless exactly
                // one IcServerProjectDir attribute exists.
                var projectDir = typeof(IcServer).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                    .Single(a => a.Key == "IcServerProjectDir").Value;
                // Only a dll with a runtimeconfig.json beside it counts, meaning an output that
                // dotnet can run. The newest such build wins.
                var dll = new DirectoryInfo(Path.Combine(projectDir, "bin"))
                    .GetFiles("Garlario.IoT.Client.IC.Server.dll", SearchOption.AllDirectories)
                    .Where(f => File.Exists(Path.ChangeExtension(f.FullName, ".runtimeconfig.json")))
                    .OrderByDescending(f => f.LastWriteTimeUtc)
                    .FirstOrDefault();
                if (dll == null)
                {
                    throw new InvalidOperationException("Stand-in IC server not built: dotnet build the solution first.");
                }
                return dll.DirectoryName;
            }
        }

        public static Uri FreeLoopbackAddress()
        {
            // Port 0 lets the operating system choose a free port. The listener is stopped at once
            // so the port can be handed to the server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new Uri($"http://127.0.0.1:{port}");
        }

        public static IcServer Start(Uri address)
        {
            var server = new IcServer(address);
            server.Start();
            return server;
        }

        public static IcServer Attach(Uri address)
        {
            var server = new IcServer(address);
            server.WaitUntilListening();
            return server;
        }

        public void Start()
        {
            // When DOTNET_HOST_PATH is set, that dotnet host is used. Otherwise "dotnet" is looked
            // up on PATH.
            var dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH");
            var startInfo = new ProcessStartInfo
            {
                FileName = string.IsNullOrEmpty(dotnet) ? "dotnet" : dotnet,
                Arguments = $"\"{Path.Combine(OutputDirectory, "Garlario.IoT.Client.IC.Server.dll")}\" --urls {Address}",
                UseShellExecute = false,
                WorkingDirectory = OutputDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            _process = Process.Start(startInfo);
            // Both streams are read asynchronously and discarded, so the server's output is
            // drained rather than left unread in the redirected pipes.
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            WaitUntilListening();
        }

        /// <summary>
        /// Retries PackageStatuses every 200 ms. The exception filter rethrows the last error once
        /// 30 seconds have passed or the launched process has exited. After Attach there is no
        /// process, so only the deadline applies.
        /// </summary>
        private void WaitUntilListening()
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    PackageStatuses();
                    return;
                }
                catch (Exception) when (DateTime.UtcNow < until && (_process == null || !_process.HasExited))
                {
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Posts a tester request until it reaches an open stream of the client.
        /// </summary>
        public void Stream(string pathAndQuery)
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (true)
            {
                // A non-success status throws at once. Otherwise the body is parsed as the count
                // of client streams the request reached.
                var response = Http.PostAsync(new Uri(Address, pathAndQuery), new StringContent("")).Result;
                response.EnsureSuccessStatusCode();
                if (int.Parse(response.Content.ReadAsStringAsync().Result) > 0)
                {
                    return;
                }
                // The deadline is checked only after a request, so at least one request is always
                // made.
                if (DateTime.UtcNow > until)
                {
                    throw new TimeoutException($"No client stream open for {pathAndQuery}");
                }
                Thread.Sleep(100);
            }
        }

        public string PackageStatuses()
        {
            return Http.GetStringAsync(new Uri(Address, "/tester/package-statuses")).Result;
        }

        public void Stop()
        {
            // Safe to call more than once: the process is cleared after disposal, and later calls
            // find null.
            if (_process != null && !_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit(10000);
            }
            _process?.Dispose();
            _process = null;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}

/*
 * Provides the shared test environment. ClientFolders sets the client's data store and client
 * folder aside for one test, and offers a temp folder and a polling wait. Definition writes signed
 * file lists in the integrity checker's format. Two setup services record each Update call in a
 * static queue. DiModule registers them so platform setup finds them as a module's services.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Garlario.IoT.Client.CloudConnection.Tests;
using Garlario.IoT.Client.PlatformSetup;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Host.Tests
{
    /// <summary>
    /// The client's data store and IoT Client folder under %ProgramData% (on Mono /usr/share) are set
    /// aside; everything else lives in a temp folder.
    /// </summary>
    internal sealed class ClientFolders : IDisposable
    {
        private static readonly string GarlarioFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario");
        /// <summary>
        /// Field initialisers run before the constructor body, so both folders are set aside before
        /// Temp is created.
        /// </summary>
        private readonly PathsSetAside _setAside = new PathsSetAside(new[] { DataStoreFolder, ClientFolder });

        public ClientFolders()
        {
            Directory.CreateDirectory(Temp);
        }

        public static string DataStoreFolder => Path.Combine(GarlarioFolder, "DataStore", "IoT-Client");

        public static string ClientFolder => Path.Combine(GarlarioFolder, "IoT Client");

        /// <summary>
        /// Each instance gets its own folder through a GUID in "N" form. Dispose deletes it
        /// recursively.
        /// </summary>
        public string Temp { get; } = Path.Combine(Path.GetTempPath(), "HostTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The set-aside folders are restored first and the temp folder is deleted after.
            _setAside.Dispose();
            Directory.Delete(Temp, true);
        }

        /// <summary>
        /// Polls every 200 ms and returns true as soon as the condition holds. It returns false
        /// once the deadline has passed, so with 20 seconds the condition is checked roughly 100
        /// times. The condition is always checked at least once.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 60)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }

                Thread.Sleep(200);
            }

            return true;
        }

        /// <summary>
        /// Single throws unless this assembly carries exactly one RepositoryRoot metadata
        /// attribute.
        /// </summary>
        public static string RepositoryRoot => typeof(ClientFolders).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(a => a.Key == "RepositoryRoot").Value;
    }

    /// <summary>
    /// Writes a definition file in the form the integrity checker reads, signed with the given key.
    /// </summary>
    internal static class Definition
    {
        public static void Write(string definitionFile, RSA key, string root, params string[] relativePaths)
        {
            // Paths keep the order they were given, and each hash is the Base64 SHA-512 of the
            // file's bytes under root.
            var entries = relativePaths.Select(p => new { Path = p, Hash = Hash(Path.Combine(root, p)) }).ToList();
            // The signed text is one "path|hash" line per file, joined with "\n", for example
            // "a.xml|<hash of a>\nb.xml|<hash of b>". A checker must rebuild exactly this text, in
            // this order, to verify the signature.
            var signedData = Encoding.UTF8.GetBytes(string.Join("\n", entries.Select(e => e.Path + "|" + e.Hash)));
            // The signature uses RSA with PKCS#1 v1.5 padding over SHA-512, stored as Base64 in
            // the Signature attribute.
            var signature = Convert.ToBase64String(key.SignData(signedData, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1));
            Directory.CreateDirectory(Path.GetDirectoryName(definitionFile));
            new XDocument(new XElement("Definition", new XAttribute("Signature", signature),
                entries.Select(e => new XElement("File", new XAttribute("Path", e.Path), new XAttribute("Hash", e.Hash))))).Save(definitionFile);
        }

        private static string Hash(string file)
        {
            using (var sha512 = SHA512.Create())
            {
                return Convert.ToBase64String(sha512.ComputeHash(File.ReadAllBytes(file)));
            }
        }
    }

    /// <summary>
    /// Setup services a module would bring; every run is recorded, the first one also fails.
    /// </summary>
    internal class FailingSetupService : ISetupService
    {
        public void Update()
        {
            // The run is recorded before the throw, so a failing service still shows up in Runs.
            SetupRuns.Record(this);
            throw new InvalidOperationException("setup failed");
        }
    }

    internal class RecordingSetupService : ISetupService
    {
        public void Update() => SetupRuns.Record(this);
    }

    internal static class SetupRuns
    {
        /// <summary>
        /// Static and never emptied, so it holds runs from every test in the process.
        /// ConcurrentQueue allows Record to be called from any thread.
        /// </summary>
        public static readonly System.Collections.Concurrent.ConcurrentQueue<Type> Runs = new System.Collections.Concurrent.ConcurrentQueue<Type>();

        public static void Record(ISetupService service) => Runs.Enqueue(service.GetType());
    }
}

namespace Garlario.IoT.Client.Host.Tests.Properties
{
    /// <summary>
    /// This assembly lies beside the test host like a module beside the client executable.
    /// </summary>
    internal class DiModule : IModule
    {
        /// <summary>
        /// Registers both setup services under ISetupService, so resolving all of them yields one
        /// of each.
        /// </summary>
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<ISetupService, FailingSetupService>();
            registry.RegisterSingleton<ISetupService, RecordingSetupService>();
        }
    }
}

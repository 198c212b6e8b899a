/*
 * Checks which .NET runtime installers the prerequisites installer decides to start, by running it
 * as a separate Mono process. Each test seeds registry keys under a Mono registry root in a temp
 * folder, runs the program with that root and a per-test TMPDIR, and reads the one log file it
 * writes there. The test process and the child use the same root, so keys written here are the
 * ones the child reads. No installer executables sit beside the assembly, so starting one throws
 * Win32Exception and the child exits non-zero. Dispose removes the keys and both temp folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace IoT.Client.PreRequisitesInstaller.Tests
{
    // Runs the program under Mono with its registry (MONO_REGISTRY_PATH) and temp folder (TMPDIR)
    // in a temp dir, so neither the real registry nor the real temp folder is touched.
    public class InstallPrerequisitesTests : IDisposable
    {
        /// <summary>
        /// The installer reads PackageVersion from this key.
        /// </summary>
        private const string AspNetCoreKey =
            @"Software\WOW6432Node\Microsoft\Updates\.NET\Microsoft ASP.NET Core 6.0.25 - Shared Framework (x64)";
        /// <summary>
        /// The trailing backslash lets a framework name be appended as a subkey.
        /// </summary>
        private const string SharedFxKey = @"Software\WOW6432Node\dotnet\Setup\InstalledVersions\x64\sharedfx\";

        /// <summary>
        /// Static because Mono reads the variable only once per process, so all tests in the class
        /// use this one root.
        /// </summary>
        private static readonly string RegistryRoot =
            Path.Combine(Path.GetTempPath(), "PreReqRegistry-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// One folder per test instance, so Run finds only this run's log file.
        /// </summary>
        private readonly string tempDir = Path.Combine(Path.GetTempPath(), "PreReqTemp-" + Guid.NewGuid().ToString("N"));

        static InstallPrerequisitesTests()
        {
            // Mono reads it once, at the first registry access of this process.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryRoot);
        }

        public InstallPrerequisitesTests()
        {
            Directory.CreateDirectory(tempDir);
        }

        public void Dispose()
        {
            // Removes every seeded key so the next test starts with no runtimes listed; false
            // means no exception when the tree is absent.
            Registry.LocalMachine.DeleteSubKeyTree("Software", false);
            Directory.Delete(tempDir, true);
            Directory.Delete(RegistryRoot, true);
        }

        [Fact]
        public void RuntimesPresentInstallsNothing()
        {
            SetAspNetCore("6.0.25.23523");
            // the installer's own runtime, as the registry lists it: three parts
            SetSharedFx("Microsoft.WindowsDesktop.App", "6.0.25");

            var log = Run(out var exitCode, out _);

            Assert.Equal(0, exitCode);
            Assert.Contains("No need to install ASP.NET Core Runtime version: 6.0.25.23523", log);
            // The log names the installer's own four-part version even though the registry lists
            // three parts.
            Assert.Contains("No need to install .NET Desktop Runtime version: 6.0.25.33020", log);
            Assert.DoesNotContain("Start installation", log);
        }

        [Fact]
        public void RuntimesAbsentStartsAspNetCoreInstallerWhichFailsToStart()
        {
            // No keys are seeded, so both registry lookups find nothing.
            var log = Run(out var exitCode, out var stdErr);

            Assert.Contains(@"[HKEY_LOCAL_MACHINE\Software\WOW6432Node\Microsoft\Updates\.NET] could not be found", log);
            Assert.Contains("installation of Asp.NET Core Runtime version: 6.0.25.23523 can be started.", log);
            Assert.Contains("Start installation of: " + InstallerPath("aspnetcore-runtime-6.0.25-win-x64.exe") + ".", log);
            // Nothing catches the failed start: the run stops before the Desktop Runtime check.
            Assert.DoesNotContain("Installation process of", log);
            Assert.DoesNotContain(".NET Desktop Runtime", log);
            Assert.NotEqual(0, exitCode);
            Assert.Contains("Win32Exception", stdErr);
        }

        [Fact]
        public void DesktopRuntimeAbsentBesideNewerBaseRuntimeStartsDesktopInstaller()
        {
            SetAspNetCore("6.0.25.23523");
            // A newer base runtime and a Desktop Runtime other than 6.0.25 do not count as the
            // required one.
            SetSharedFx("Microsoft.NETCore.App", "8.0.0");
            SetSharedFx("Microsoft.WindowsDesktop.App", "6.0.20");
            SetSharedFx("Microsoft.WindowsDesktop.App", "8.0.0");

            var log = Run(out var exitCode, out var stdErr);

            Assert.Contains("No need to install ASP.NET Core Runtime", log);
            Assert.Contains("installation of .NET Desktop Runtime version: 6.0.25.33020 can be started.", log);
            Assert.Contains("Start installation of: " + InstallerPath("windowsdesktop-runtime-6.0.25-win-x64.exe") + ".", log);
            Assert.DoesNotContain("Installation process of", log);
            Assert.NotEqual(0, exitCode);
            Assert.Contains("Win32Exception", stdErr);
        }

        [Fact]
        public void OnlyANewerMajorAspNetCoreRuntimeStartsItsInstaller()
        {
            // Only a newer major version is present, and it is not taken as satisfying the
            // required ASP.NET Core runtime.
            SetAspNetCore("8.0.11.24521");

            var log = Run(out _, out _);

            Assert.DoesNotContain("No need to install ASP.NET Core Runtime", log);
            Assert.Contains("Start installation of: " + InstallerPath("aspnetcore-runtime-6.0.25-win-x64.exe") + ".", log);
        }

        private static void SetAspNetCore(string packageVersion)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(AspNetCoreKey))
            {
                key.SetValue("PackageVersion", packageVersion);
            }
        }

        private static void SetSharedFx(string framework, string version)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(SharedFxKey + framework))
            {
                // Installed versions are listed as value names under the framework key; the data
                // stored with them here is 1.
                key.SetValue(version, 1);
            }
        }

        private static string InstallerPath(string exeName)
        {
            // Installers are looked for beside the program's assembly.
            return Path.Combine(Path.GetDirectoryName(typeof(InstallPrerequisites).Assembly.Location), exeName);
        }

        private string Run(out int exitCode, out string stdErr)
        {
            // The quotes keep a path with spaces as one argument.
            var startInfo = new ProcessStartInfo("mono", "\"" + typeof(InstallPrerequisites).Assembly.Location + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            startInfo.EnvironmentVariables["MONO_REGISTRY_PATH"] = RegistryRoot;
            startInfo.EnvironmentVariables["TMPDIR"] = tempDir;
            // Lets Mono resolve Windows-style paths, backslashes and differing case included.
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";

            using (var process = Process.Start(startInfo))
            {
                // Reads stderr to the end before WaitForExit so a full pipe cannot block the
                // child.
                stdErr = process.StandardError.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
            }

            // Single fails the test unless exactly one log file was written.
            return File.ReadAllText(Directory.GetFiles(tempDir, "*_IoTClient_PreRequisitesInstallerLog.txt").Single());
        }
    }
}

/*
 * Runs a downloaded package's entry-point executable and checks the Windows registry for installed
 * software. InstallPackage finds the executable under the download folder by resource id, starts
 * it and waits up to the given timeout. Every failure is logged and thrown as an exception: a
 * missing file, a start failure, no process, a timeout after the process is killed, or a non-zero
 * exit code. A normal return therefore means the process exited with code 0 in time.
 * SoftwareIsInRegistry searches the 64-bit and 32-bit uninstall keys under HKEY_LOCAL_MACHINE for
 * a subkey whose name contains the product code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Installation
{
    internal class Installer : IInstaller
    {
        /// <summary>
        /// Supplies the root folder for downloaded packages; InstallPackage expects one subfolder
        /// per resource id beneath it.
        /// </summary>
        private readonly IDownloadPath _downloadPath;
        private readonly IRegistryWrapper _registryWrapper;
        private readonly ILoggingChannel _loggingChannel;

        public Installer(ILoggingChannelFactory loggingChannelFactory, IDownloadPath downloadPath, IRegistryWrapper registryWrapper)
        {
            _downloadPath = downloadPath;
            _registryWrapper = registryWrapper;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(Installer));
        }

        public void InstallPackage(InternalMessageRemoteDeploymentPayload payload, int timeoutInMilliseconds)
        {
           _loggingChannel.Log(() => "Start installation of package", Severity.Debug);
            // For example, ResourceId "pkg1" and EntryPoint "setup.exe" resolve to the download
            // root, then pkg1, then setup.exe.
            var path = Path.Combine(_downloadPath.FolderPath, payload.ResourceId, payload.Manifest.EntryPoint);

            // The existence check comes before starting the process, so a missing file surfaces as
            // FileNotFoundException rather than as a start failure.
            if (!File.Exists(path))
            {
                var message = "Could not find executable with path " + path;
                _loggingChannel.Log(() => message, Severity.Error);
                throw new FileNotFoundException(message);
            }

            Process installationProcess;

            try
            {
                // Any start error becomes an InstallationFailedException, with the original
                // exception as its inner exception.
                installationProcess = Process.Start(path);
            }
            catch (Exception e)
            {
                var message = "Execution of " + payload.Manifest.EntryPoint + " failed.";
                _loggingChannel.LogException(() => message, e);
                throw new InstallationFailedException("Execution of " + payload.Manifest.EntryPoint + " failed", e);
            }

            // Process.Start can return null when no new process was started, and that case is
            // treated as a failure.
            if (installationProcess == null)
            {
                var message = "Could not start process to run executable " + payload.Manifest.EntryPoint + ".";
                _loggingChannel.Log(() => message, Severity.Error);
                throw new InstallationFailedException(message);
            }

            // On timeout the process is killed before throwing, so a hung installer does not keep
            // running. A timeout surfaces as TimeoutException, not as InstallationFailedException.
            if (!installationProcess.WaitForExit(timeoutInMilliseconds))
            {
                var message = $"Execution of {payload.Manifest.EntryPoint} did not finish in timeout of {timeoutInMilliseconds} milliseconds. Process has been terminated.";
                _loggingChannel.Log(() => message, Severity.Error);
                KillProcess(installationProcess);
                throw new TimeoutException(message);
            }

            // Only exit code 0 counts as success. The code is carried in the exception, whose
            // Message appends it.
            if (installationProcess.ExitCode != 0)
            {
                var message = "Execution of " + payload.Manifest.EntryPoint + " failed.";
                _loggingChannel.Log(() => message + $" ExitCode: {installationProcess.ExitCode}", Severity.Error);
                throw new InstallationFailedException("Execution of " + payload.Manifest.EntryPoint + " failed", installationProcess.ExitCode);
            }
        }

        public bool SoftwareIsInRegistry(string productCodeOfSoftware)
        {
            var registryPaths = new List<string>();
            // Path.Combine joins the parts with backslashes on Windows, which forms registry
            // subkey paths relative to Software.
            registryPaths.Add(Path.Combine("Microsoft", "Windows", "CurrentVersion", "Uninstall"));
            registryPaths.Add(Path.Combine("WOW6432Node", "Microsoft", "Windows", "CurrentVersion", "Uninstall"));

            var localMachine = _registryWrapper.LocalMachine();
            var software = localMachine.OpenSubKey("Software");

            try
            {
                foreach (var registryPath in registryPaths)
                {
                    // A missing key is skipped rather than treated as an error. If Software itself
                    // could not be opened, the null-conditional also yields null here, so the
                    // method returns false.
                    using (var uninstallKeyInRegistryEditor = software?.OpenSubKey(registryPath))
                    {
                        if (uninstallKeyInRegistryEditor == null)
                        {
                            continue;
                        }

                        // Matching is a case-insensitive substring match made by upper-casing both
                        // sides, so product code "abc" matches subkey "setup-ABC-x". The first
                        // match returns true, and later paths are not checked.
                        if (uninstallKeyInRegistryEditor.GetSubKeyNames().Any(x => x.ToUpper(CultureInfo.InvariantCulture).Contains(productCodeOfSoftware.ToUpper(CultureInfo.InvariantCulture), StringComparison.InvariantCulture)))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            finally
            {
                // Disposes the Software key on every exit path, including the early return.
                software?.Dispose();
            }
        }

        /// <summary>
        /// Kills the process and then waits without limit for it to end. Errors are logged and
        /// swallowed so the caller still throws its TimeoutException.
        /// </summary>
        private void KillProcess(Process installationProcess)
        {
            try
            {
                installationProcess.Kill();
                installationProcess.WaitForExit();
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => $"Terminating process {installationProcess.ProcessName} with ID {installationProcess.Id} failed", e);
            }
        }
    }
}

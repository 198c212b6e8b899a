/*
 * Starts a hidden WcfProxy executable from a fixed install folder under Program Files (x86) as
 * soon as the module is constructed, so the proxy process lives as long as this module instance. A
 * failed start is logged and rethrown, which makes construction itself fail. Dispose stops the
 * process, waits briefly for it to exit and releases its handle, with a flag making repeat calls
 * do nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.LiveData.Wcf
{
    internal class WcfModule : IClientModule, IDisposable
    {
        private readonly Process _wcfProxyProcess;
        private bool _alreadyDisposed;

        public WcfModule(ILoggingChannelFactory loggingChannelFactory)
        {
            var logger = loggingChannelFactory.CreateChannel(typeof(WcfModule));
            _wcfProxyProcess = new Process();

            // Under Mono the Program Files (x86) folder is empty, so the path is made full against
            // the host's working directory (Mono would look for a relative file name inside the
            // relative working directory).
            var wcfProxyInstallPath = Path.GetFullPath(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Garlario",
                    "IoT Client", "WcfProxy"));

            // The working directory is the install folder, so relative paths resolve there.
            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(wcfProxyInstallPath, "Garlario.IoT.Client.LiveData.WcfProxy.exe"),
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                WorkingDirectory = wcfProxyInstallPath,
            };

            logger.Log(() => $"Try to start WcfProxy under {startInfo.FileName}.", Severity.Information);

            _wcfProxyProcess.StartInfo = startInfo;

            try
            {
                _wcfProxyProcess.Start();
            }
            catch (Exception ex)
            {
                logger.LogException(() => $"Unable to start WcfProxy.", ex);

                // Rethrowing makes a failed start reach the caller, so no module exists without a
                // started proxy.
                throw;
            }
        }

        public void Dispose()
        {
            if (_alreadyDisposed)
            {
                return;
            }

            // Set before Kill, so a later Dispose call returns even if Kill throws.
            _alreadyDisposed = true;

            _wcfProxyProcess?.Kill();
            // The wait is capped at 5000 ms, so Dispose cannot block indefinitely.
            _wcfProxyProcess?.WaitForExit(5000);
            _wcfProxyProcess?.Dispose();
        }
    }
}

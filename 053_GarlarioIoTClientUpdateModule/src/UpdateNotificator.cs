/*
 * Opens the configuration tool from the TrayAgent folder under Program Files (x86) with arguments
 * "4 false". This happens only if no running process name contains the tool's name. A failed start
 * is logged and not rethrown.
 */
using System.Diagnostics;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.UpdateModule
{
    internal class UpdateNotificator : IUpdateNotificator
    {
        private readonly ILoggingChannel _loggingChannel;

        public UpdateNotificator(ILoggingChannelFactory loggingChannelFactory)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(UpdateNotificator));
        }

        public void Notify()
        {
            var configurationToolExe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Garlario\IoT Client\TrayAgent\Garlario.IoT.Client.ConfigurationTool.exe");

            var proc = new Process { StartInfo = 
            { 
                FileName = configurationToolExe, 
                CreateNoWindow = true, 
                WindowStyle = ProcessWindowStyle.Normal, 
                WorkingDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Garlario\IoT Client\TrayAgent")
            } };
            proc.StartInfo.Arguments = @"4 false";
            proc.StartInfo.UseShellExecute = false;

            // The process list is checked only after the start info is built, and a matching name
            // only skips the launch.
            if (!Process.GetProcesses().Any(p => p.ProcessName.Contains("Garlario.IoT.Client.ConfigurationTool")))
            {
                try
                {
                    // UseShellExecute is false, so the executable is started directly with the
                    // given working directory.
                    proc.Start();
                    _loggingChannel.Log(() =>  "Push notification for Configuration Tool" , Severity.Informational);
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() =>  "Could not start Configuration Tool" , ex );
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.PlatformSetup
{
    /// <summary>
    /// Runs every setup service, then removes the ModuleTemp folder that marks a pending platform
    /// setup, so the next start does not run the setup again.
    /// </summary>
    public class SetupServiceHandler
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly FileManager _fileManager;
        private readonly IEnumerable<ISetupService> _setupServices;

        private static readonly string ModuleTempFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "Modules", "ModuleTemp");

        public SetupServiceHandler(ILoggingChannelFactory loggingChannelFactory, FileManager fileManager, IEnumerable<ISetupService> setupServices)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SetupServiceHandler));
            _fileManager = fileManager;
            _setupServices = setupServices;
        }

        public void Update()
        {
            // One failing setup service is logged and does not keep the others from running.
            foreach (var setupService in _setupServices)
            {
                try
                {
                    _loggingChannel.Log(() => $"Running setup service {setupService.GetType().FullName}");
                    setupService.Update();
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => $"Setup service {setupService.GetType().FullName} failed", e);
                }
            }

            _fileManager.DeleteFolder(ModuleTempFolder);
        }
    }
}

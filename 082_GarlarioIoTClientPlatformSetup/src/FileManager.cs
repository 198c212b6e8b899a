using System;
using System.IO;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.PlatformSetup
{
    /// <summary>
    /// File operations of the platform setup.
    /// </summary>
    public class FileManager
    {
        private readonly ILoggingChannel _loggingChannel;

        public FileManager(ILoggingChannelFactory loggingChannelFactory)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(FileManager));
        }

        /// <summary>
        /// Deletes the folder with its content; returns false when it cannot be deleted.
        /// </summary>
        public bool DeleteFolder(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                    _loggingChannel.Log(() => $"{path} deleted");
                }

                return true;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => $"Cannot delete {path}", e);
                return false;
            }
        }
    }
}

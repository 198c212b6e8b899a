/*
 * Computes the log file path once at construction and gives each channel it creates that path
 * together with the configured minimum severity.
 */
using System;
using System.IO;
using System.Reflection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;

namespace Garlario.MAP.Services.Logging
{
    /// <summary>
    /// Channels write to one log file per program:
    /// &lt;data store application directory&gt;\Logs\&lt;program name&gt;.log.
    /// </summary>
    public class LoggingChannelFactory : ILoggingChannelFactory
    {
        private readonly LoggingConfiguration _configuration;
        private readonly string _logFile;

        public LoggingChannelFactory(LoggingConfiguration configuration, IDataStoreConfiguration dataStoreConfiguration)
        {
            _configuration = configuration;
            // The entry assembly can be null, for instance when the process is started from
            // unmanaged code; the AppDomain friendly name then names the file.
            var programName = Assembly.GetEntryAssembly()?.GetName().Name ?? AppDomain.CurrentDomain.FriendlyName;
            _logFile = Path.Combine(DataStorePaths.GetApplicationDirectory(dataStoreConfiguration), "Logs", programName + ".log");
        }

        public ILoggingChannel CreateChannel(Type owner)
        {
            // Each call builds a new channel; channels for the same owner are not cached.
            return new LoggingChannel(owner, _configuration.Severity, _logFile);
        }
    }
}

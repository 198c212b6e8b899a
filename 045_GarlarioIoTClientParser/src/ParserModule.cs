/*
 * Does all of the parser's startup work in its constructor. It first updates the parser
 * parameters, so the scheduler reads current settings. It then builds and starts a ParserScheduler
 * and finally starts the temp-folder cleanup, which runs on its own thread. Dispose can be called
 * more than once and stops and disposes the scheduler.
 */
using System;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.IoT.Client.PipeService;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Parser
{
    public class ParserModule : IClientModule, IDisposable
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly ParserScheduler _scheduler;
        private bool _alreadyDisposed;

        public ParserModule(ILoggingChannelFactory loggingChannelFactory,
                            IConfigurationFileRepository configurationFileRepository, IParserSettingsRepository parserSettingsRepository,
                            IParserParametersUpdater parserParametersUpdater, ILogExtractionRunner runner,
                            IRestApiClient restApi, IConnectionSettingsRepository connectionSettingsRepository, IOldTemporaryLogFileRemover oldTemporaryLogFileRemover, INamedPipeService namedPipeService)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ParserModule));

            // Check current version settings and update if necessary - this is before the scheduler is created to get the current parser settings
            parserParametersUpdater.Update();
            // This is logged only if Update returns; an exception from Update leaves the
            // constructor, and nothing is scheduled.
            _loggingChannel.Log(() => $"Successful called Update", Severity.Info);

            // Run background scheduler for parsing
            _scheduler = new ParserScheduler(loggingChannelFactory, parserSettingsRepository, configurationFileRepository, runner, restApi, connectionSettingsRepository, namedPipeService);
            // The method group "…".ToString serves as the message delegate, just like the lambdas
            // used elsewhere.
            _loggingChannel.Log("Start scheduling run".ToString,
                                Severity.Info);
            _scheduler.StartSchedulingRun();

            // This returns at once, and the cleanup thread runs alongside the scheduler's initial
            // delay.
            oldTemporaryLogFileRemover.ScheduleDeletionOfOldTemporaryLogFiles();
        }

        public void Dispose()
        {
            if (_alreadyDisposed)
            {
                return;
            }

            // The flag is set before the steps below, so a repeated call returns even if one of
            // them throws.
            _alreadyDisposed = true;

            try
            {
                _loggingChannel?.Log("Stop scheduling run".ToString,
                                     Severity.Info);
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                // Exceptions here are swallowed so the scheduler is still disposed.
                _scheduler?.StopSchedulingRun();
            }
            catch (Exception)
            {
                // ignored
            }
            // Unlike the two steps above, this one is not wrapped, so an exception from the
            // scheduler's Dispose reaches the caller.
            _scheduler?.Dispose();
        }
    }
}

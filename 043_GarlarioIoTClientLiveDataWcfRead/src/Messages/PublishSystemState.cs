/*
 * Sends an already converted MAP system state to the system status feed when Send runs. There is
 * no conversion step, so the only failure point is the feed call, which is logged and not
 * rethrown.
 */
using System;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    internal class PublishSystemState : IWCFLiveMessage
    {
        private readonly SystemState _systemState;
        private readonly ISystemStatusFeed _systemStatusFeed;
        private readonly ILoggingChannel _loggingChannel;

        public PublishSystemState(SystemState systemState, ISystemStatusFeed systemStatusFeed, ILoggingChannel loggingChannel)
        {
            _systemState = systemState;
            _systemStatusFeed = systemStatusFeed;
            _loggingChannel = loggingChannel;
        }

        public void Send()
        {
            try
            {
                _systemStatusFeed.PublishSystemState(_systemState);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Cannot publish system state", ex);
            }
        }
    }
}

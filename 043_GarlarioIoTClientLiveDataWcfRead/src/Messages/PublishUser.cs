/*
 * Publishes a user name to the system status feed as the current user when Send runs. The name is
 * passed through unchecked, so empty or null values reach the feed as given. Any exception from
 * the feed is logged and swallowed.
 */
using System;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    internal class PublishUser : IWCFLiveMessage
    {
        private readonly string _newUserName;
        private readonly ISystemStatusFeed _systemStatusFeed;
        private readonly ILoggingChannel _loggingChannel;

        public PublishUser(string newUserName, ISystemStatusFeed systemStatusFeed, ILoggingChannel loggingChannel)
        {
            _newUserName = newUserName;
            _systemStatusFeed = systemStatusFeed;
            _loggingChannel = loggingChannel;
        }

        public void Send()
        {
            try
            {
                _systemStatusFeed.PublishCurrentUser(_newUserName);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Cannot Publish User", ex);
            }
        }
    }
}

/*
 * Delivers TELDARA messages through the message feed, not the system status feed that the other
 * messages use. Send picks one of four feed methods by severity. Any other severity throws
 * ArgumentOutOfRangeException, which the same method catches and logs, so such a message is
 * dropped rather than sent.
 */
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.Logging;
using SeverityType = Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter.Message.SeverityType;

namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    /// <summary>
    /// Forwards a TELDARA message to the message feed, choosing the feed call by severity and passing
    /// the recipient names through unchanged.
    /// </summary>
    class PublishTELDARA : IWCFLiveMessage
    {
        private readonly IMessageFeed _messageFeed;
        private readonly ILoggingChannel _loggingChannel;
        private readonly SystemAdapter.TELDARAMessage _message;

        public PublishTELDARA(SystemAdapter.TELDARAMessage message, IMessageFeed messageFeed, ILoggingChannel loggingChannel)
        {
            _messageFeed = messageFeed;
            _loggingChannel = loggingChannel;
            _message = message;
        }

        public void Send()
        {
            try
            {
                switch (_message.Severity)
                {
                    case SeverityType.Comment:
                        _messageFeed.SendComment(_message.Content, _message.RecipientUserNames);
                        break;
                    case SeverityType.Info:
                        _messageFeed.SendInfo(_message.Content, _message.RecipientUserNames);
                        break;
                    case SeverityType.Warning:
                        _messageFeed.SendWarning(_message.Content, _message.RecipientUserNames);
                        break;
                    case SeverityType.Error:
                        _messageFeed.SendError(_message.Content, _message.RecipientUserNames);
                        break;
                    default:
                        // The exception's parameter name is the severity's text; for example, an
                        // undefined value 7 gives "7".
                        throw new System.ArgumentOutOfRangeException(_message.Severity.ToString());
                }
            }
            catch (System.Exception ex)
            {
                // Swallowing here keeps one bad message from stopping delivery of the ones queued
                // after it.
                _loggingChannel.LogException(() => "Can not publish TELDARA message: ", ex);
            }
        }
    }
}

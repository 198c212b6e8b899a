/*
 * Forwards an adapter message to the system status feed as a system message. Send converts the
 * message type by member name and the severity by a switch, then passes the content on unchanged.
 * Any failure along the way is logged and swallowed.
 */
using System;
using System.ComponentModel;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.Logging;
using SeverityType = Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter.Message.SeverityType;

namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    internal class PublishMessage : IWCFLiveMessage
    {
        private readonly SystemAdapter.Message _newMessage;
        private readonly ISystemStatusFeed _systemStatusFeed;
        private readonly ILoggingChannel _loggingChannel;

        public PublishMessage(SystemAdapter.Message newMessage, ISystemStatusFeed systemStatusFeed, ILoggingChannel loggingChannel)
        {
            _newMessage = newMessage;
            _systemStatusFeed = systemStatusFeed;
            _loggingChannel = loggingChannel;
        }

        public void Send()
        {
            try
            {
                MessageType type = ParseEnum<MessageType>(_newMessage.MessageType);
                MessageSeverity severity = ConvertTELDARASeverityTypeToMAPMessageSeverity(_newMessage.Severity);
                _systemStatusFeed.SendSystemMessage(_newMessage.Content, type, severity);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Publish Message failed", ex);
            }
        }

        /// <summary>
        /// Matches by member name, not by number: the source value's ToString must name a member of
        /// T. For example, a source member named Error maps to T's Error even if their numeric
        /// values differ. A name that T lacks makes Enum.Parse throw, and that exception ends up in
        /// Send's handler.
        /// </summary>
        private T ParseEnum<T>(Enum sourceEnum)
        {
            try
            {
                return (T)Enum.Parse(typeof(T), sourceEnum.ToString());
            }
            catch (InvalidEnumArgumentException ex)
            {
                // Logs with no message text, then rethrows so that Send still skips the publish.
                _loggingChannel.LogException(null, ex);
                throw;
            }
        }

        /// <summary>
        /// Maps member by member, and each of the four named severities keeps its name.
        /// </summary>
        private MessageSeverity ConvertTELDARASeverityTypeToMAPMessageSeverity(SeverityType severityType)
        {
            switch (severityType)
            {
                case SeverityType.Comment:
                    return MessageSeverity.Comment;

                case SeverityType.Error:
                    return MessageSeverity.Error;

                case SeverityType.Info:
                    return MessageSeverity.Info;

                case SeverityType.Warning:
                    return MessageSeverity.Warning;

                // Unlike PublishTELDARA, an unknown severity is still sent, as Unknown, instead of
                // failing.
                default:
                    return MessageSeverity.Unknown;
            }
        }
    }
}

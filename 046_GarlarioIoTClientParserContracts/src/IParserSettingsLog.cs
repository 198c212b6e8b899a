/*
 * Records how far parsing, sending and conversion have progressed; the send and parsed times are
 * nullable, while the log file timestamps and message ID are not.
 */
namespace Garlario.IoT.Client.Parser.Contracts
{
    using System;

    public interface IParserSettingsLog
    {
        DateTime? LastSendTimestamp { get; set; }

        DateTime? LastParsedTimestamp { get; set; }

        DateTime TimeStampOfLastParsedLogFile { get; set; }

        int LastParsedMessageID { get; set; }

        DateTime TimeStampOfLastConvertedLogFile { get; set; }
    }
}

using System;

namespace Garlario.MAP.Contracts.Services.Logging
{
    /// <summary>
    /// Log channel of one owner type; the message is only built when its severity is logged.
    /// </summary>
    public interface ILoggingChannel
    {
        void Log(Func<string> message, Severity severity = Severity.Informational);

        void LogException(Func<string> message, Exception exception);
    }
}

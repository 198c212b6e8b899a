namespace Garlario.Core.Logging
{
    /// <summary>
    /// Severity of a message written through a logging driver.
    /// </summary>
    public enum Severity
    {
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }

    /// <summary>
    /// A logging driver loaded by the driver manager.
    /// </summary>
    public interface ILoggingDriver
    {
        void Log(string channel, string msgType, string msg, Severity severity);
    }
}

using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.MAP.Services.Logging
{
    /// <summary>
    /// The least severe level that is still written; registered as an instance by the host.
    /// </summary>
    public class LoggingConfiguration
    {
        public LoggingConfiguration(Severity severity)
        {
            Severity = severity;
        }

        public Severity Severity { get; }
    }
}

namespace Garlario.MAP.Contracts.Services.Logging
{
    /// <summary>
    /// Message severities in syslog order: a lower value is more severe. The upper-case and short
    /// names are aliases of the same levels.
    /// </summary>
    public enum Severity
    {
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        WARNING = Warning,
        Informational = 6,
        Info = Informational,
        Information = Informational,
        Debug = 7,
        DEBUG = Debug,
        Trace = 8
    }
}

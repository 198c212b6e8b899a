/*
 * Contract for writing extra log entries, split into parser and WCF entries.
 */
namespace Garlario.IoT.Client.Common.Contracts
{
    public interface IAdditionalLogWriter
    {
        void WriteParserLog(string logEntry);

        void WriteWcfLog(string logEntry);

    }
}

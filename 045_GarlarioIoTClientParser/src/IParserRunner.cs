/*
 * Contract to process one log file path together with a timestamp.
 */
namespace Garlario.IoT.Client.Parser;

public interface IParserRunner
{
    void Process(string currentLogfile, DateTime timestamp);
}

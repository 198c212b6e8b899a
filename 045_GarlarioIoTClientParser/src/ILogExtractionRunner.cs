/*
 * Contract to run over given directories or from configuration, each returning bool.
 */
namespace Garlario.IoT.Client.Parser
{
    public interface ILogExtractionRunner
    {
        bool RunWithPath(IReadOnlyList<string> directories);
        bool RunWithConfig();
    }
}

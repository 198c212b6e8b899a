/*
 * Declares how LogFile entries are found from a list of directory strings.
 */
namespace Garlario.IoT.Client.Parser.Contracts
{
    using System.Collections.Generic;

    public interface ILogFileFinder
    {
        IReadOnlyList<LogFile> FindLogFiles(IReadOnlyList<string> directory);
    }
}

namespace Garlario.IoT.Client.Parser.LogExtractors.Service
{
    /// <summary>
    /// Maps a found log file path to the file that holds its log, per device type.
    /// </summary>
    public interface ILogFileResolver
    {
        string ResolvePath(string logFilePath);
    }
}

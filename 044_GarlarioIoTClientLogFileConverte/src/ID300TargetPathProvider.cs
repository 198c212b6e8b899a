namespace Garlario.IoT.Client.LogFileConverter
{
    /// <summary>
    /// Provides the target path for the converted protocols.
    /// </summary>
    public interface ID300TargetPathProvider
    {
        /// <summary>
        /// Gets the target path.
        /// </summary>
        string TargetPath { get; }
    }
}

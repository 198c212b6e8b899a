namespace Garlario.IoT.Client.ConfigurationManagement.D300
{
    using Garlario.IoT.Client.ConfigurationManagement.Contracts;

    /// <inheritdoc />
    public class QcDataPaths : IQcDataPaths
    {
        /// <inheritdoc />
        public string[] SourcePaths { get; set; }

        /// <inheritdoc />
        public string ArchivePath { get; set; }
    }
}

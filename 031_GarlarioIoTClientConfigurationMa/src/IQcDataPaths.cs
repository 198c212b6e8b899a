/*
 * Contract holding several QC data source paths and one archive path.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface IQcDataPaths
    {
        string[] SourcePaths { get; set; }

        string ArchivePath { get; set; }
    }
}

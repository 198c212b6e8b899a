/*
 * Source folders scanned for QC files and the archive folder that sent files are moved to.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.QcData
{
    public class QcDataPaths : Contracts.IQcDataPaths
    {
        public string[] SourcePaths { get; set; }
        public string ArchivePath { get; set; }
    }
}

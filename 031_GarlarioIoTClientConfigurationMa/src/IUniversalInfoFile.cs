/*
 * Contract for a set of paths: the software info, hardware info and instrument config files, plus
 * QC data source and archive locations.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface IUniversalInfoFile
    {
        string SoftwareInfoFilePath { get; set; }

        string HardwareInfoFilePath { get; set; }

        string InstrumentConfigFilePath { get; set; }

        string[] QcDataSourcePaths { get; set; }

        string QcDataArchivePath { get; set; }
    }
}

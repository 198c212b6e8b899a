namespace Garlario.IoT.Client.ConfigurationManagement.QcData
{
    public interface IQcDataService
    {
        /// <summary>
        /// Enqueues QC data files from the configured paths for the IoT Hub and moves them to the archive.
        /// </summary>
        void Send();
    }
}

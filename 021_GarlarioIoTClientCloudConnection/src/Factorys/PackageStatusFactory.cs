using InterProcessCommunicator.Common;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Factorys
{
    /// <summary>
    /// Factory for creation of package statuses.
    /// </summary>
    public static class PackageStatusFactory
    {
        /// <summary>
        /// Creates a PackageStatus which logically represents the Available-Status
        /// </summary>
        public static PackageStatus CreateAvailablePackageStatusInstance()
        {
            // Name is set both on the variant object and on the outer status, so that readers of
            // either field see the same state.
            return new PackageStatus { AvailableStatus = new AvailableStatus { Name = StatusType.Available }, Name = StatusType.Available };
        }

        /// <summary>
        /// Creates a PackageStatus which logically represents the error-state. Also takes an error message.
        /// </summary>
        /// <param name="detailedErrorMessage">An error message to give details about the error</param>
        internal static PackageStatus CreateErrorPackageStatusInstance(string detailedErrorMessage)
        {
            // The error text travels only inside ErrorStatus, so readers of the outer status also
            // need to inspect ErrorStatus to obtain the description.
            return new PackageStatus { ErrorStatus = new ErrorStatus { Name = StatusType.Error, DetailedErrorDescription = detailedErrorMessage }, Name = StatusType.Error };
        }

        /// <summary>
        /// Creates a PackageStatus which logically represents the ReadyToInstall-Status
        /// </summary>
        internal static PackageStatus CreateReadyToInstallStatusInstance()
        {
            return new PackageStatus { ReadyToInstallStatus = new ReadyToInstallStatus { Name = StatusType.ReadyToInstall }, Name = StatusType.ReadyToInstall };
        }

        /// <summary>
        /// Creates a PackageStatus which logically represents the Download-Status.
        /// </summary>
        /// <param name="totalBytes">Total bytes which should be downloaded.</param>
        /// <param name="transferredBytes">Bytes which are transferred so far.</param>
        internal static PackageStatus CreateDownloadingStatusInstance(ulong totalBytes, ulong transferredBytes)
        {
            // Byte counts are unsigned. This method does not check that transferredBytes is at
            // most totalBytes.
            return new PackageStatus { DownloadingStatus = new DownloadingStatus { Name = StatusType.Downloading, TotalBytes = totalBytes, TransferredBytes = transferredBytes }, Name = StatusType.Downloading };
        }

        /// <summary>
        /// Creates a PackageStatus which logically represents the Installing-Status
        /// </summary>
        internal static PackageStatus CreateInstallingStatusInstance()
        {
            return new PackageStatus { InstallingStatus = new InstallingStatus { Name = StatusType.Installing }, Name = StatusType.Installing };
        }

        /// <summary>
        /// Creates a PackageStatus which logically represents the Success-Status
        /// </summary>
        internal static PackageStatus CreateSuccessStatusInstance()
        {
            return new PackageStatus { SuccessStatus = new SuccessStatus { Name = StatusType.Success }, Name = StatusType.Success };
        }
    }
}

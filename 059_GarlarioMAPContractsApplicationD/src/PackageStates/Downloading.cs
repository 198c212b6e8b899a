/*
 * Download progress state holding total and transferred byte counts, fixed at construction; for
 * example 512 of 2048 bytes is one quarter.
 */
namespace Garlario.MAP.Contracts.Application.Deployment.PackageStates
{
    public class Downloading : IPackageStatus
    {
        public Downloading(ulong totalBytes, ulong transferredBytes)
        {
            TotalBytes = totalBytes;
            TransferredBytes = transferredBytes;
        }

        public ulong TotalBytes { get; }
        public ulong TransferredBytes { get; }
        public string Description => "Downloading";
    }
}

/*
 * Wraps System.IO.DriveInfo behind interfaces, so code that checks free space depends on
 * IDriveInfoFactory and can be given a substitute.
 */
using System.IO;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    [ImplementsDIType(typeof(IDriveInfoFactory))]
    public class DriveInfoFactory : IDriveInfoFactory
    {
        public IDriveInfoWrapper CreateDriveInfo(string driveName)
        {
            return new DriveInfoWrapper(driveName);
        }
    }

    public class DriveInfoWrapper : IDriveInfoWrapper
    {
        public DriveInfoWrapper(string driveName)
        {
            _originalDriveInfoInstance = new DriveInfo(driveName);
        }

        /// <summary>
        /// The value is read on each access, so it reflects the drive's current free space for the
        /// calling user.
        /// </summary>
        public long AvailableFreeSpace => _originalDriveInfoInstance.AvailableFreeSpace;

        private readonly DriveInfo _originalDriveInfoInstance;
    }
}

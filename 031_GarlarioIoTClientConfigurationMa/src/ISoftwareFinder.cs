using System.Collections.Generic;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="ISoftwareFinder" />.
    /// </summary>
    public interface ISoftwareFinder
    {
        /// <summary>
        /// Returns the packages found for one platform type.
        /// </summary>
        ICollection<ISoftwarePackage> Get(PlatformType platformType);
    }
}

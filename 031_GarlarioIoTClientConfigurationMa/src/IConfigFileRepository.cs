namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines the <see cref="IConfigFileRepository" />.
    /// </summary>
    public interface IConfigFileRepository
    {
        /// <summary>
        /// The HasChanges.
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        bool HasChanges(Dictionary<string, DateTime> currentFiles);

        /// <summary>
        /// The SaveChanges.
        /// </summary>
        void SaveChanges(Dictionary<string, DateTime> currentFiles);
    }
}

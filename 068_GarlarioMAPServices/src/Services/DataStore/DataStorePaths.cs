/*
 * Builds the directories that the file data store and the log writer use. The application
 * directory comes from the configuration, and below it each owner type gets its own directory.
 */
using System;
using System.IO;

namespace Garlario.MAP.Services.DataStore
{
    internal static class DataStorePaths
    {
        private const string NamespacePrefix = "Garlario.";

        public static string GetApplicationDirectory(IDataStoreConfiguration configuration)
        {
            var baseDirectory = configuration.BaseDirectory
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "DataStore");
            return Path.Combine(baseDirectory, configuration.ApplicationName);
        }

        /// <summary>
        /// &lt;application directory&gt;\&lt;owner namespace without "Garlario."&gt;\&lt;owner name&gt;
        /// </summary>
        public static string GetOwnerDirectory(IDataStoreConfiguration configuration, Type owner)
        {
            var ownerNamespace = owner.Namespace ?? string.Empty;
            if (ownerNamespace.StartsWith(NamespacePrefix, StringComparison.Ordinal))
            {
                // Example: type Bar in namespace Garlario.MAP.Services gives MAP.Services\Bar, and
                // the dots stay inside one folder name. A namespace without the prefix is used
                // whole.
                ownerNamespace = ownerNamespace.Substring(NamespacePrefix.Length);
            }

            // A type with no namespace passes an empty segment, which Path.Combine skips, so its
            // directory sits directly under the application directory.
            return Path.Combine(GetApplicationDirectory(configuration), ownerNamespace, owner.Name);
        }
    }
}

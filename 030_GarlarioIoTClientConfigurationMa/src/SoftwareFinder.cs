/*
 * Builds one package per matching Uninstall subkey, with the subkey name as product code, first
 * under the native view and then under WOW6432Node. A product listed in both views is added once
 * per view. The complete list, even an empty one, goes to the driver manager before it is
 * returned.
 */
using System;
using System.Collections.Generic;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts.Models;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    /// <summary>
    /// Finds the installed packages of a platform in the Uninstall keys of the registry (native
    /// and WOW6432Node view), whose display name contains the platform name, and attaches the
    /// drivers to them.
    /// </summary>
    public class SoftwareFinder : ISoftwareFinder
    {
        private readonly IRegistryWrapper _registryWrapper;
        private readonly IDriverManager _driverManager;
        private readonly ILoggingChannel _loggingChannel;

        public SoftwareFinder(IRegistryWrapper registryWrapper, IDriverManager driverManager, ILoggingChannelFactory loggingChannelFactory)
        {
            _registryWrapper = registryWrapper;
            _driverManager = driverManager;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SoftwareFinder));
        }

        public ICollection<ISoftwarePackage> Get(PlatformType platformType)
        {
            var packages = new List<ISoftwarePackage>();
            var uninstallPaths = new List<string> { @"Microsoft\Windows\CurrentVersion\Uninstall", @"WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall" };

            foreach (var uninstallPath in uninstallPaths)
            {
                // The Software key is opened again for each path; if it or the Uninstall key is
                // missing, that view is skipped.
                using (var software = _registryWrapper.LocalMachine().OpenSubKey("Software"))
                using (var uninstall = software?.OpenSubKey(uninstallPath))
                {
                    if (uninstall == null)
                    {
                        continue;
                    }

                    foreach (var productCode in uninstall.GetSubKeyNames())
                    {
                        using (var product = uninstall.OpenSubKey(productCode))
                        {
                            // A subkey that cannot be opened or has no string DisplayName is
                            // skipped.
                            var name = product?.GetValue("DisplayName") as string;
                            // Substring match ignoring case: for a platform member named Abc, a
                            // DisplayName of "My ABC Tools" matches.
                            if (name == null || name.IndexOf(platformType.ToString(), StringComparison.OrdinalIgnoreCase) < 0)
                            {
                                continue;
                            }

                            var package = new SoftwarePackage { Name = name, ProductCode = productCode };
                            package.Version = product.GetValue("DisplayVersion") as string ?? package.Version;
                            package.InstallationPath = product.GetValue("InstallLocation") as string ?? package.InstallationPath;
                            package.InstallationDate = product.GetValue("InstallDate") as string;
                            packages.Add(package);
                            _loggingChannel.Log(() => "Software found: " + name, Severity.Debug);
                        }
                    }
                }
            }

            // Drivers are attached once, after both views were read.
            _driverManager.FindAndAttachDrivers(packages);
            return packages;
        }
    }
}

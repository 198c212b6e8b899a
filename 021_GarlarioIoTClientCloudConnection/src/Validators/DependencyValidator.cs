/*
 * Before download, checks that every dependency listed in each message's manifest is either
 * installed on this machine at an acceptable version or is itself delivered by a message in the
 * same batch. Installation is looked up in the local machine registry. The dependency's upgrade
 * code is reordered into the form used as key names under Installer\UpgradeCodes. The first
 * product code found there is turned back into a braced GUID, and that product's DisplayVersion
 * under one of two Uninstall keys goes to the version check. Registry errors are logged and count
 * as not installed, and each message gets one result.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators
{
    internal class DependencyValidator : IValidator
    {
        private const int ORDER_NUMBER = 6;

        private readonly IVersionCheck _versionCheck;

        private readonly ILoggingChannel _loggingChannel;

        private readonly IRegistryWrapper _registryWrapper;

        /// <summary>
        /// Lengths of the consecutive segments of a 32-digit GUID with hyphens removed (8+4+4+2×8 =
        /// 32); each segment is reversed in place, so a code starting "12345678-ABCD" becomes
        /// "87654321DCBA…".
        /// </summary>
        private readonly int[] _guidRegistryFormatPattern = new[] { 8, 4, 4, 2, 2, 2, 2, 2, 2, 2, 2 };

        public DependencyValidator(ILoggingChannelFactory loggingChannelFactory, IRegistryWrapper registryWrapper, IVersionCheck versionCheck)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(DependencyValidator));
            _registryWrapper = registryWrapper;
            _versionCheck = versionCheck;
        }

        public int Order => ORDER_NUMBER;

        public ValidationTime ValidationTime => ValidationTime.PRE_DOWNLOAD;

        /// <summary>
        /// Each message starts valid, and a null dependency list counts as no dependencies. An
        /// installed dependency is skipped. A missing one is still accepted when any message in the
        /// batch, including this one, carries its upgrade code.
        /// </summary>
        public List<IValidationResult> IsValid(List<InternalMessage> messages)
        {
            List<IValidationResult> results = new List<IValidationResult>();
            foreach (InternalMessage message in messages)
            {
                ValidationResult valid = new ValidationResult { Valid = true };
                foreach (Dependency dependency in message.Payload.Manifest.Dependencies ?? Enumerable.Empty<Dependency>())
                {
                    if (DependencyIsInstalledOnSystem(dependency))
                    {
                        this._loggingChannel.Log(() => $"Dependency {dependency.Name} is installed on system.", Severity.Info);
                        continue;
                    }

                    // InvariantCulture string comparison is case-sensitive, so upgrade codes must
                    // match in letter case to count as delivered by another message.
                    if (!messages.Any(x => x.Payload.Manifest.UpgradeCode.Equals(dependency.UpgradeCode, StringComparison.InvariantCulture)))
                    {
                        string errorMessage = $"Dependency {dependency.Name} is neither installed on system nor a message is received.";
                        valid.Valid = false;
                        valid.Message = errorMessage;
                        this._loggingChannel.Log(() => errorMessage, Severity.Error);
                        // Stops at the first unresolved dependency, so only that one is named in
                        // the result message.
                        break;
                    }
                }

                valid.RelatedMessage = message;
                results.Add(valid);
            }

            return results;
        }

        /// <summary>
        /// Returns false when either the product code or the version cannot be found; otherwise the
        /// manifest's required version and the installed version string decide the result.
        /// </summary>
        private bool DependencyIsInstalledOnSystem(Dependency dependency)
        {
            string productCodeOfSoftware = GetProductCodeOfSoftware(dependency);

            if (string.IsNullOrWhiteSpace(productCodeOfSoftware))
            {
                return false;
            }

            var versionOfSoftware = GetVersionOfSoftware(productCodeOfSoftware);

            if (string.IsNullOrWhiteSpace(versionOfSoftware))
            {
                return false;
            }

            return this._versionCheck.VersionIsInRange(dependency.Version, versionOfSoftware);
        }

        private string GetProductCodeOfSoftware(Dependency dependency)
        {
            // Path.Combine inserts the platform separator, which on Windows is the backslash that
            // registry subkey paths use.
            var subKey = Path.Combine("Microsoft", "Windows", "CurrentVersion", "Installer", "UpgradeCodes");
            try
            {
                using (var softwareRegistryKey = this._registryWrapper.LocalMachine().OpenSubKey("Software"))
                using (var upgradeCodesRegistryKey = softwareRegistryKey?.OpenSubKey(subKey))
                {
                    if (upgradeCodesRegistryKey != null)
                    {
                        _loggingChannel.Log(() => $"RegistryKey {subKey} found in registry.", Severity.Debug);
                        var revertedUpgradeCode = ConvertCodeIntoCorrectSchema(dependency.UpgradeCode);
                        _loggingChannel.Log(() => $"Upgrade code {dependency.UpgradeCode} reverted to {revertedUpgradeCode}", Severity.Debug);
                        // Subkey names are matched with Contains, but the key opened next is the
                        // exact converted code.
                        if(upgradeCodesRegistryKey.GetSubKeyNames().Any(x=>x.Contains(revertedUpgradeCode,StringComparison.InvariantCulture)))
                        {
                            _loggingChannel.Log(() => $"{revertedUpgradeCode} found in {subKey}", Severity.Debug);
                            // Only the first value name under the upgrade-code key is used and is
                            // converted like the upgrade code. A key with no values gives null
                            // here, so the conversion throws, and the catch below turns that into
                            // an empty result.
                            var productCodes = upgradeCodesRegistryKey.OpenSubKey(revertedUpgradeCode).GetValueNames().FirstOrDefault();
                            var productCode = ConvertCodeIntoCorrectSchema(productCodes);
                            // Guid.Parse accepts the 32 plain hex digits and ToString gives the
                            // hyphenated form, which is then uppercased and braced, e.g.
                            // "{12345678-ABCD-…}", matching Uninstall subkey names.
                            string parsedProductCode=Guid.Parse(productCode).ToString();
                            parsedProductCode = "{" + parsedProductCode.ToUpper(CultureInfo.InvariantCulture) + "}";
                            _loggingChannel.Log(() => $"ProductCode {parsedProductCode} found in {revertedUpgradeCode} registry key", Severity.Debug);
                            return parsedProductCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => $"Exception during searching for Product code of software", ex);
            }

            // An empty string tells the caller no product code was found.
            return string.Empty;
        }

        /// <summary>
        /// Expects exactly 32 hex digits once hyphens are removed; a shorter input makes Substring
        /// throw, and longer input is silently cut at 32 characters.
        /// </summary>
        private string ConvertCodeIntoCorrectSchema(string dependencyCode)
        {
            string nonHyphenatedUpgradeCode = dependencyCode.Replace("-", "");
            StringBuilder revertedUpgradeCode = new StringBuilder();
            int counter = 0;
            foreach (var pattern in _guidRegistryFormatPattern)
            {
                // LINQ Reverse yields the segment's characters backwards, and ToArray lets them be
                // appended as a char array.
                revertedUpgradeCode.Append(nonHyphenatedUpgradeCode.Substring(counter, pattern).Reverse().ToArray());
                counter += pattern;
            }

            return revertedUpgradeCode.ToString();
        }

        /// <summary>
        /// Searches the native Uninstall key first, then the WOW6432Node copy used for 32-bit
        /// software on 64-bit Windows. The first key that lists the product code wins.
        /// </summary>
        private string GetVersionOfSoftware(string productCodeOfSoftware)
        {
            var uninstallPaths = new List<string>() { Path.Combine("Microsoft", "Windows", "CurrentVersion", "Uninstall"), Path.Combine("WOW6432Node", "Microsoft", "Windows", "CurrentVersion", "Uninstall") };

            foreach (var uninstallPath in uninstallPaths)
            {
                try
                {
                    using (var softwareRegistryKey = this._registryWrapper.LocalMachine().OpenSubKey("Software"))
                    using (var uninstallRegistryKey = softwareRegistryKey?.OpenSubKey(uninstallPath))
                    {
                        if (uninstallRegistryKey == null)
                        {
                            continue;
                        }

                        _loggingChannel.Log(() => $"RegistryKey {uninstallPath} found in registry.", Severity.Debug);
                        if (!uninstallRegistryKey.GetSubKeyNames().Any(x => x.Contains(productCodeOfSoftware, StringComparison.InvariantCulture)))
                        {
                            continue;
                        }

                        // A missing DisplayVersion value makes ToString throw; the catch logs it
                        // and the loop moves on to the next Uninstall path.
                        var softwareVersion = uninstallRegistryKey.OpenSubKey(productCodeOfSoftware).GetValue("DisplayVersion").ToString();
                        _loggingChannel.Log(() => $"Software version {softwareVersion} found in {productCodeOfSoftware} registry key", Severity.Debug);
                        return softwareVersion;
                    }
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() => $"Exception during searching for software version", ex);
                }
            }

            return string.Empty;
        }
    }
}

/*
 * Finds COM local-server executables registered under ProgIDs that start with "FACTS." in
 * HKEY_CLASSES_ROOT, and attaches them as modules to the instrument's software package.
 * FindAndAttachDrivers rebuilds _driverList through FillDriversListAvailableDrivers. That method
 * works out the ini folder once and passes it to TestAndAdd for each matching key. TestAndAdd
 * follows the ProgID to its CLSID and to the 32-bit LocalServer32 command line, and FillModuleIni
 * takes a module name from an ini file. Each executable found then gets version, path and date
 * data and is added to a matching package. Errors are logged or swallowed per item, so one bad
 * entry does not end the scan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts.Models;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    public class DriverManager : IDriverManager
    {
        /// <summary>
        /// The comparison is ordinal and case-sensitive, so "facts.X" is not matched.
        /// </summary>
        private const string DRIVER_PREFIX = "FACTS.";
        private List<SoftwarePackage> _driverList = new List<SoftwarePackage>();
        private readonly ILoggingChannel _loggingChannel;
        private readonly string _deviceType;

        public DriverManager(ILoggingChannelFactory loggingChannelFactory, IConfigurationManagementRepository configurationManagementRepository)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(DriverManager));

            // The device type is read once here. A later change to the repository's
            // InstrumentId.Type is not seen by this instance.
            _deviceType = configurationManagementRepository.InstrumentId.Type;
        }

        public void FindAndAttachDrivers(List<ISoftwarePackage> packages)
        {
            // The list is replaced on every call, so drivers from an earlier scan are not attached
            // twice.
            _driverList = new List<SoftwarePackage>();
            FillDriversListAvailableDrivers();

            foreach (SoftwarePackage driver in _driverList)
            {
                try
                {
                    // Throws if the executable is missing or unreadable. The catch below logs it
                    // and moves on to the next driver.
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(driver.InstallationPath);
                    driver.Version = versionInfo.FileVersion;
                    driver.InstallationPath = versionInfo.FileName;
                    // PackageName keeps the extension (for example "drv.exe"), while Name from
                    // TestAndAdd usually does not ("drv").
                    driver.PackageName = new FileInfo(driver.InstallationPath).Name;
                    // The first package whose Name contains the device type receives the driver.
                    // With no match, the driver gets a null date and is attached nowhere.
                    ISoftwarePackage device = packages.FirstOrDefault(d => d.Name.Contains(_deviceType));
                    driver.InstallationDate = device?.InstallationDate;
                    // The same package is looked up again for every driver, so all found drivers
                    // end up in one package's Modules.
                    device?.Modules.Add(driver);
                }
                catch (Exception e)
                {
                    // A failure for one driver is logged and the loop continues with the next.
                    _loggingChannel.LogException(() => "Exception in FindAndAttachDrivers!", e);
                }
            }
        }

        /// <summary>
        /// Returns the value, or null when the key or value is missing. Disposed, IO and access
        /// errors also give null, without logging. Any other exception is logged and returns what
        /// was read before the failure, normally null.
        /// </summary>
        private object GetRegistryValue(RegistryKey root, string key, string valueName)
        {
            object result = null;
            try
            {
                // OpenSubKey returns null for a missing key rather than throwing.
                RegistryKey rk = root.OpenSubKey(key);
                if (rk != null)
                {
                    result = rk.GetValue(valueName);
                    rk.Close();
                }
            }
            catch (Exception e)
            {
                if (e is ObjectDisposedException)
                {
                    return null;
                }
                if (e is IOException || e is UnauthorizedAccessException)
                {
                    return null;
                }

                _loggingChannel.LogException(() => "Registry Key: " + key + " not found", e);
            }
            return result;
        }

        private void FillDriversListAvailableDrivers()
        {
            string iniPath = GetDriverIniPath();

            // The ini folder is resolved once and shared by all keys in the scan.
            string[] sf = Registry.ClassesRoot.GetSubKeyNames();
            foreach (string k in sf)
            {
                // Keys ending in ".1" are skipped. In COM, a trailing version number marks a
                // version-dependent ProgID that points to the same class as the key without it.
                if (k.Length > DRIVER_PREFIX.Length && k.Substring(0, DRIVER_PREFIX.Length).Equals(DRIVER_PREFIX) && !k.EndsWith(".1"))
                {
                    TestAndAdd(k, iniPath);
                }
            }
        }

        private void TestAndAdd(string key, string iniPath)
        {
            try
            {
                using (RegistryKey rootKey = Registry.ClassesRoot.OpenSubKey(key))
                {
                    if (rootKey == null)
                    {
                        return;
                    }

                    using (RegistryKey clsidKey = rootKey.OpenSubKey("CLSID"))
                    {
                        if (clsidKey == null)
                        {
                            return;
                        }

                        if (!(clsidKey.GetValue(null) is string guid))
                        {
                            return;
                        }

                        // The CLSID is looked up only in the 32-bit registry view (Wow6432Node). A
                        // class registered only in the 64-bit view is skipped.
                        using (RegistryKey wow = Registry.ClassesRoot.OpenSubKey("Wow6432Node\\CLSID\\" + guid))
                        {
                            if (wow == null)
                            {
                                return;
                            }

                            using (RegistryKey localServerKey = wow.OpenSubKey("LocalServer32"))
                            {
                                // Also returns when LocalServer32 is missing, because the
                                // null-conditional makes the pattern fail.
                                if (!(localServerKey?.GetValue(null) is string value))
                                {
                                    return;
                                }

                                // The command line may carry arguments, and the path itself may
                                // contain spaces. Each pass tries the whole string, then drops the
                                // last space-separated word. Example: "\"C:\A\d.exe\" -x" first
                                // fails as C:\A\d.exe" -x, then succeeds as C:\A\d.exe after the
                                // cut. Every prefix that names an existing file is added.
                                while (true)
                                {
                                    // Trim removes quotes only at the ends, so a quote before
                                    // arguments survives until those arguments are cut off.
                                    string exeFile = value.Trim(new[] { '\"' });

                                    FillModuleIni(exeFile, iniPath, out string moduleName);
                                    if (File.Exists(exeFile))
                                    {
                                        // With no module name from an ini file, the file name
                                        // without its extension is used: "drv.exe" becomes "drv".
                                        _driverList.Add(new SoftwarePackage()
                                        {
                                            Name = moduleName == string.Empty ? new FileInfo(exeFile).Name.Replace(new FileInfo(exeFile).Extension, string.Empty) : moduleName,
                                            InstallationPath = exeFile
                                        });
                                    }

                                    // No space left means every prefix has been tried.
                                    int blank = value.LastIndexOf(" ", StringComparison.Ordinal);
                                    if (blank == -1)
                                    {
                                        break;
                                    }
                                    value = value.Substring(0, blank);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignore failing and go on
            }
        }

        /// <summary>
        /// Candidates are tried in order: the EVOwareData value under HKCU, then under HKLM; then
        /// the HKCU AppData folder plus \GARLARIO\VisionX, then the HKLM Common AppData folder plus
        /// \GARLARIO\VisionX. The first three are returned only if the folder exists. The last is
        /// returned without that check.
        /// </summary>
        private string GetDriverIniPath()
        {
            string iniPath = string.Empty;

            // The key path contains Wow6432Node explicitly, so the 32-bit location is read
            // directly.
            string path = GetRegistryValue(Registry.CurrentUser, @"SOFTWARE\Wow6432Node\GARLARIO\EVOware", "EVOwareData") as string;
            if (path != null)
            {
                iniPath = path;
                if (Directory.Exists(iniPath))
                    return iniPath;
            }

            path = GetRegistryValue(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\GARLARIO\EVOware", "EVOwareData") as string;
            if (path != null)
            {
                iniPath = path;
                if (Directory.Exists(iniPath))
                    return iniPath;
            }

            path = GetRegistryValue(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData") as string;
            if (path != null)
            {
                iniPath = path + @"\GARLARIO\VisionX";
                if (Directory.Exists(iniPath))
                    return iniPath;
            }

            path = GetRegistryValue(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Common AppData") as string;
            if (path != null)
            {
                iniPath = path + @"\GARLARIO\VisionX";
                return iniPath;
            }

            // Reached only when the Common AppData value is absent. It returns the last candidate
            // that was tried without being found, or an empty string if no value was found at all.
            return iniPath;
        }

        /// <summary>
        /// moduleName stays empty unless an ini file is found and has a Module key under [Module].
        /// </summary>
        private void FillModuleIni(string exeFile, string iniPath, out string moduleName)
        {
            bool bFound = false;
            moduleName = string.Empty;
            try
            {  // 1. priority
                FileInfo fi = new FileInfo(exeFile);
                // First choice is an ini file beside the executable with the same base name:
                // C:\D\drv.exe gives C:\D\drv.ini.
                string newini = fi.FullName.Substring(0, fi.FullName.Length - fi.Extension.Length) + ".ini";
                if (File.Exists(newini))
                {
                    string newinis = string.Empty;
                    // That ini may point elsewhere through General/RedirectConfigurationFile. A
                    // blank value keeps the ini beside the executable.
                    W32Tools.GetString("General",
                        "RedirectConfigurationFile", "", ref newinis, newini);
                    if (!string.IsNullOrWhiteSpace(newinis))
                        newini = newinis;

                    // If the redirected file does not exist, the search falls through to the
                    // shared folder instead of using the local ini.
                    if (File.Exists(newini)) // else search again in shared
                        bFound = true;
                }
                // 2. priority
                if (!bFound)
                {
                    // Second choice is the shared ini folder: with iniPath C:\Data, drv.exe gives
                    // C:\Data\drv.ini.
                    newini = iniPath + @"\" + fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length) + ".ini";
                    if (File.Exists(newini))
                        bFound = true;
                }
                // Neither location has an ini, so the module name stays empty.
                if (!bFound)
                    return;

                // Any exception here or above leaves moduleName as far as it was set, usually
                // empty.
                W32Tools.GetString("Module", "Module", "", ref moduleName, newini);
            }
            catch
            {
                // ignore failing and go on
            }
        }
    }
}

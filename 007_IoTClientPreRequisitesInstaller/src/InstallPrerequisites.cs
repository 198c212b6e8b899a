/*
 * Decides from the registry whether two .NET 6 runtimes, ASP.NET Core and Windows Desktop, must be
 * installed, and runs an installer exe from the program's own directory for each one that is
 * needed. ExecuteInstall finishes the ASP.NET Core check and install before the Desktop check
 * starts, because InstallExe waits for each installer process to exit. Each check returns true,
 * meaning install, unless a registry entry of the same major version is at least the required
 * version. Every step writes timestamped lines to one log file in the temp directory, whose path
 * is fixed when the object is constructed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace IoT.Client.PreRequisitesInstaller
{
    public class InstallPrerequisites
    {
        /// <summary>
        /// These are file names only; InstallExe resolves them against the directory of the running
        /// assembly, so both installers must sit beside it.
        /// </summary>
        private const string AspNetCoreExeName = "aspnetcore-runtime-6.0.25-win-x64.exe";
        private const string WindowsDesktopRuntimeExeName = "windowsdesktop-runtime-6.0.25-win-x64.exe";
        /// <summary>
        /// Compared with System.Version, so "6.0.25.23523" means build 25, revision 23523; an
        /// entry of the same major version with a higher component at the first difference counts
        /// as satisfying it. Runtimes of another major version install side by side and don't.
        /// </summary>
        private readonly string AspNetCoreRuntimeVersion = "6.0.25.23523";
        /// <summary>
        /// Only the first three parts are used by the Desktop check, and the revision 33020 is
        /// dropped before comparing.
        /// </summary>
        private readonly string WindowsDesktopRuntimeVersion = "6.0.25.33020";

        public InstallPrerequisites()
        {
            // The path is computed once per instance, so every message of one run lands in the
            // same file. The dash-separated timestamp keeps colons out of the name, and two runs
            // within the same second append to one file.
            LogFilePath = Path.Combine(Path.GetTempPath(),
                DateTime.Now.ToString("dd-MM-yyyy--HH-mm-ss") + "_IoTClient_PreRequisitesInstallerLog.txt");
        }

        private string LogFilePath { get; }

        public void ExecuteInstall()
        {
            if (CheckIfAspNetCoreRuntimeInstallationIsNeeded())
            {
                InstallExe(AspNetCoreExeName);
            }

            if (CheckIfDotNetDesktopRuntimeInstallationIsNeeded())
            {
                InstallExe(WindowsDesktopRuntimeExeName);
            }
        }

        private bool CheckIfAspNetCoreRuntimeInstallationIsNeeded()
        {
            Log("Start verification if ASP.NET Core Runtime version: " + AspNetCoreRuntimeVersion +
                " should be installed.");

            // OpenSubKey with just a name opens read-only. If Software can't be opened, the
            // null-conditional below yields null, the not-found branch logs, and the method
            // returns true.
            using (var localMachine = Registry.LocalMachine.OpenSubKey("Software"))
            {
                using (var aspNetRegistryKey = localMachine?.OpenSubKey("WOW6432Node\\Microsoft\\Updates\\.NET"))
                {
                    if (aspNetRegistryKey != null)
                    {
                        // Each subkey is one update entry. The first entry whose PackageVersion
                        // passes ends the search with false, and entries whose value is missing or
                        // unparsable are logged and skipped.
                        var subKeyNames = aspNetRegistryKey.GetSubKeyNames();
                        var aspNetCoreRuntimeVersion = new Version(AspNetCoreRuntimeVersion);

                        foreach (var subKeyName in subKeyNames)
                        {
                            var subKey = aspNetRegistryKey.OpenSubKey(subKeyName);

                            if (subKey != null)
                            {
                                var aspNetCoreCheck = (string)subKey.GetValue("PackageVersion");
                                try
                                {
                                    var version = new Version(aspNetCoreCheck);

                                    if (version.Major == aspNetCoreRuntimeVersion.Major && version.CompareTo(aspNetCoreRuntimeVersion) >= 0)
                                    {
                                        Log(string.Format("ASP.NET Core Runtime version: {0} found in registry.",
                                            version));
                                        Log("No need to install ASP.NET Core Runtime version: " +
                                            AspNetCoreRuntimeVersion + " from Installer.");
                                        return false;
                                    }
                                }
                                catch
                                {
                                    Log("Version: " + aspNetCoreCheck + " could not be parsed.");
                                }
                            }
                        }
                    }
                    else
                    {
                        Log(@"Path: [HKEY_LOCAL_MACHINE\Software\WOW6432Node\Microsoft\Updates\.NET] could not be found in registry.");
                    }
                }
            }

            // This is reached when the key is absent or no entry qualified, so installing is the
            // default.
            Log("Verification done, installation of Asp.NET Core Runtime version: " + AspNetCoreRuntimeVersion +
                " can be started.");

            return true;
        }

        private bool CheckIfDotNetDesktopRuntimeInstallationIsNeeded()
        {
            Log("Start verification if .NET Desktop Runtime version: " + WindowsDesktopRuntimeVersion +
                " should be installed.");

            using (var localMachine = Registry.LocalMachine.OpenSubKey("Software"))
            {
                using (var desktopRuntimeRegistryKey =
                       localMachine?.OpenSubKey(
                           @"WOW6432Node\dotnet\Setup\InstalledVersions\x64\sharedfx\Microsoft.WindowsDesktop.App"))
                {
                    // Unlike the ASP.NET Core check, a missing key is not logged here and simply
                    // leads to returning true.
                    if (desktopRuntimeRegistryKey != null)
                    {
                        // Here versions are value names, not subkeys, in the three-part form, e.g.
                        // "6.0.25"; so they are compared with the first three parts of the
                        // requirement.
                        var availableVersions = desktopRuntimeRegistryKey.GetValueNames();
                        var requiredVersion = new Version(WindowsDesktopRuntimeVersion);
                        // A value name "6.0.25" has revision -1 and would compare lower than
                        // 6.0.25.33020. Without this truncation, the matching runtime would be
                        // reinstalled on every run.
                        var desktopRuntimeVersion = new Version(requiredVersion.Major, requiredVersion.Minor, requiredVersion.Build);


                        foreach (var availableVersion in availableVersions)
                        {
                            try
                            {
                                var version = new Version(availableVersion);

                                if (version.Major == desktopRuntimeVersion.Major && version.CompareTo(desktopRuntimeVersion) >= 0)
                                {
                                    Log(string.Format(".NET Desktop Runtime version: {0} found in registry.", version));
                                    Log("No need to install .NET Desktop Runtime version: " +
                                        WindowsDesktopRuntimeVersion + " from Installer.");
                                    return false;
                                }
                            }
                            catch
                            {
                                Log("Version: " + availableVersion + " could not be parsed.");
                            }
                        }
                    }
                }
            }

            Log("Verification done, installation of .NET Desktop Runtime version: " + WindowsDesktopRuntimeVersion +
                " can be started.");

            return true;
        }

        private void InstallExe(string exeToInstall)
        {
            // This is the directory of the running assembly, where the installer exes are
            // expected. If it comes back null or blank, nothing is started and only the log
            // records it.
            var currentLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (string.IsNullOrWhiteSpace(currentLocation))
            {
                Log("Installation of: " + exeToInstall + " could not be started.");
                Log("Location of: " + exeToInstall + " is not existing: " + currentLocation + ".");
                return;
            }

            var exeFullPath = Path.Combine(currentLocation, exeToInstall);
            Log("Start installation of: " + exeFullPath + ".");
            var startInfo = new ProcessStartInfo(exeFullPath)
            {
                Arguments = "/quiet",
                UseShellExecute = false,
                Verb = "runas"
            };

            var process = new Process
            {
                StartInfo = startInfo
            };

            process.Start();
            Log("Installation process of: " + exeToInstall + " started.");
            // This blocks until the installer exits, which keeps the two installs in
            // ExecuteInstall sequential.
            process.WaitForExit();
            Log("Installation process of: " + exeToInstall + " finished.");
        }

        private void Log(string messageToLog)
        {
            // Each call opens the file, appends to it and closes it, creating it on first use.
            // DateTime.Now prints in the current culture's format.
            var logMessageToWrite = $"{DateTime.Now}: {messageToLog}{Environment.NewLine}";
            File.AppendAllText(LogFilePath, logMessageToWrite);
        }
    }
}

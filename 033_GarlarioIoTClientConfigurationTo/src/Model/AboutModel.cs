/*
 * Provides the data and actions behind an about screen. It opens the release notes, a license PDF
 * and an online help page through the shell, and it lists installed packages read from XML
 * definition files in a shared application-data folder. The package list is built on the first
 * read of InstalledPackages and then cached. If a definition file fails to load for any reason
 * other than FileNotFoundException, GetPackage throws InvalidOperationException, and the getter
 * turns this into an empty, uncached list. HasReleaseNotes and ProcessReleaseNotes check the same
 * path, so the visibility and the open action agree.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Model;

internal class AboutModel : IAboutModel
{
    private readonly ILoggingChannel _loggingChannel;

    private ObservableCollection<Package> _installedPackages;

    public AboutModel(ILoggingChannelFactory loggingChannelFactory)
    {
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(AboutModel));
    }

    public string ReleaseNotesFilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Garlario",
        "IoT Client",
        "ReleaseNotes.html");

    /// <summary>
    /// This is evaluated on every read, so it follows the file if it appears or disappears while
    /// the program runs.
    /// </summary>
    public Visibility HasReleaseNotes => File.Exists(ReleaseNotesFilePath) ? Visibility.Visible : Visibility.Collapsed;

    public ObservableCollection<Package> InstalledPackages
    {
        get
        {
            try
            {
                // The assignment only happens after GetInstalledPackages returns. A throw
                // therefore leaves the cache null, and the next read scans the folder again.
                _installedPackages ??= GetInstalledPackages();
                return _installedPackages;
            }
            catch (InvalidOperationException)
            {
                return new ObservableCollection<Package>();
            }
        }
        // Setting null makes the next read rescan the folder.
        set => _installedPackages = value;
    }


    public void ProcessReleaseNotes()
    {
        try
        {
            if (File.Exists(ReleaseNotesFilePath))
            {
                // UseShellExecute has the shell open the HTML file with its associated program
                // instead of trying to run it as an executable.
                Process.Start(new ProcessStartInfo
                {
                    FileName = ReleaseNotesFilePath,
                    UseShellExecute = true
                });
                _loggingChannel.Log(() => "Successfully displayed release notes.");
            }
        }
        catch (FileNotFoundException ex)
        {
            // A FileNotFoundException is only logged, so the call returns without error.
            _loggingChannel.LogException(() => $"Cannot find {ReleaseNotesFilePath}", ex);
        }
        catch (Exception ex)
        {
            _loggingChannel.LogException(() => $"Cannot find {ReleaseNotesFilePath}", ex);
            // Every other failure is logged and replaced by an InvalidOperationException that
            // names the path, so callers see a single exception type.
            throw new InvalidOperationException("Could not find release notes path: " + ReleaseNotesFilePath);
        }
    }

    public void ProcessLicenses()
    {
        var repositoryDir = Path.GetDirectoryName(typeof(AboutModel).Assembly.Location);
        // If the directory name comes back null, the method ends without opening anything or
        // logging.
        if (repositoryDir == null)
        {
            return;
        }

        // The path climbs from the assembly's folder to its parent and then into Documentation. If
        // the file is missing, the method skips it with no log entry.
        var license = Path.Combine(repositoryDir, @"..\Documentation\Introspect Licensing Terms.pdf");
        if (File.Exists(license))
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = license,
                UseShellExecute = true
            });
            _loggingChannel.Log(() => "Successfully displayed licenses.");
        }
    }

    public void ProcessOnlineHelp()
    {
        // No existence check is done here, and any failure from Process.Start propagates to the
        // caller.
        Process.Start(new ProcessStartInfo
        {
            UseShellExecute = true,
            FileName = @"https://docs.example/Help/en-US/index.html"
        });
        _loggingChannel.Log(() => "Successfully opened online help.");
    }

    private ObservableCollection<Package> GetInstalledPackages()
    {
        var rootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            @"Garlario\IoT Client\Configurations");
        if (!Directory.Exists(rootFolder))
        {
            _loggingChannel.Log(() => "Cannot find definition folder: " + rootFolder, Severity.Error);
            // This empty collection is returned normally, so the getter caches it and does not
            // look for the folder again.
            return new ObservableCollection<Package>();
        }

        // Every top-level file is treated as a definition file, whatever its extension; subfolders
        // are not searched.
        var definitionFiles = Directory.GetFiles(rootFolder);
        // ToList forces each GetPackage call to run here. Nulls from missing files are dropped,
        // but a thrown InvalidOperationException aborts the whole list.
        var packages = definitionFiles.Select(GetPackage).Where(package => package != null).ToList();
        _loggingChannel.Log(() => $"Successfully retrieved {packages.Count} installed packages.");
        return new ObservableCollection<Package>(packages);
    }

    private Package GetPackage(string filePath)
    {
        try
        {
            var xDocument = XDocument.Load(filePath);
            XNamespace ns = "http://schemas.garlario.net/productconfiguration/v1/ProductConfigurationSheet.xsd";

            // Name comes from the root's un-namespaced Name attribute. Version comes from the
            // first Product element in namespace ns anywhere below the root. Missing parts give
            // null instead of an error.
            var package = new Package
            {
                Name = xDocument.Root?.Attribute("Name")?.Value, Version = xDocument.Root?.Descendants(ns + "Product")
                    .FirstOrDefault()?.Attribute("Version")?.Value
            };

            return package;
        }
        catch (FileNotFoundException ex)
        {
            _loggingChannel.LogException(() => "Cannot find the file: " + filePath, ex);
            return null;
        }
        catch (Exception ex)
        {
            _loggingChannel.LogException(() => "Cannot load package definition file: " + filePath, ex);
            throw new InvalidOperationException("Cannot load package definition file: " + filePath);
        }
    }
}

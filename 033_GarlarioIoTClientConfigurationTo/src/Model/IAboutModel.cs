using System.Collections.ObjectModel;
using System.Windows;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    /// <summary>
    /// Release notes, licences, online help and the installed packages shown on the About tab.
    /// </summary>
    public interface IAboutModel
    {
        string ReleaseNotesFilePath { get; }
        Visibility HasReleaseNotes { get; }
        ObservableCollection<Package> InstalledPackages { get; set; }
        void ProcessReleaseNotes();
        void ProcessLicenses();
        void ProcessOnlineHelp();
    }
}

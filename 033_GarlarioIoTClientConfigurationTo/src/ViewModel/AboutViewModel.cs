/*
 * Exposes the about model's installed packages and release-notes visibility to the About tab. It
 * also wraps the model's three process actions in commands that can always execute.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Garlario.IoT.Client.ConfigurationTool.Model;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel
{
    /// <summary>
    /// View model for the about tab: installed packages and the links to release notes, licences
    /// and online help.
    /// </summary>
    public class AboutViewModel : ViewModelBase, ITabItem
    {
        private ICommand _releaseNotesCommand;
        private ICommand _licensesCommand;
        private ICommand _onlineHelpCommand;
        private readonly IAboutModel _aboutModel;

        public AboutViewModel(IAboutModel aboutModel)
        {
            Header = "About";
            _aboutModel = aboutModel;
        }

        public ObservableCollection<Package> InstalledPackages => _aboutModel.InstalledPackages;

        public Visibility HasReleaseNotes => _aboutModel.HasReleaseNotes;

        /// <summary>
        /// Each command is created on first read and cached in its field, so the view always binds
        /// the same instance. The command parameter is ignored.
        /// </summary>
        public ICommand ReleaseNotesCommand =>
            _releaseNotesCommand ??= new RelayCommand(p => _aboutModel.ProcessReleaseNotes(), p => true);

        public ICommand LicensesCommand =>
            _licensesCommand ??= new RelayCommand(p => _aboutModel.ProcessLicenses(), p => true);

        public ICommand OnlineHelpCommand =>
            _onlineHelpCommand ??= new RelayCommand(p => _aboutModel.ProcessOnlineHelp(), p => true);
    }
}

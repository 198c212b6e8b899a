/*
 * Binds the communication settings tab to the settings model. Most properties read and write the
 * model directly, and every setter goes through OnChanged to raise PropertyChanged and enable the
 * main window's OK button. The proxy and proxy-authentication switches are kept only in this view
 * model and are seeded from the model by RetrieveCommunicationSettings. Turning a switch off
 * clears its dependent fields through their own setters. A command detects a system proxy and
 * fills in its address and port, or reports that none was found.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Garlario.IoT.Client.ConfigurationTool.Exceptions;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.DialogServiceProvider;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel
{
    /// <summary>
    /// View model for the communication settings tab; edits pass straight into the communication
    /// settings model. Switching the proxy, its authentication or the custom certificate off clears
    /// the values that belong to it.
    /// </summary>
    public class CommunicationSettingsViewModel : ViewModelBase, ITabItem
    {
        private const string CAPTION_PROXY = "Proxy";
        private ICommand _detectProxySettingsCommand;
        private bool _useProxyServer;
        private bool _useProxyAuthentication;
        private readonly MainViewModel _mainViewModel;
        private readonly ICommunicationSettingsModel _communicationSettingsModel;
        private readonly ILoggingChannel? _loggingChannel;

        public CommunicationSettingsViewModel(ILoggingChannelFactory? loggingChannelFactory, MainViewModel mainViewModel,
            ICommunicationSettingsModel communicationSettingsModel)
        {
            Header = "Communication Settings";
            _mainViewModel = mainViewModel;
            _communicationSettingsModel = communicationSettingsModel;
            // Without a factory there is no channel, and every log call is skipped.
            _loggingChannel = loggingChannelFactory?.CreateChannel(typeof(CommunicationSettingsViewModel));
        }

        public int ParseInterval
        {
            get => _communicationSettingsModel.ParseInterval;
            set
            {
                _communicationSettingsModel.ParseInterval = value;
                OnChanged(nameof(ParseInterval));
            }
        }

        public bool UseProxyServer
        {
            get => _useProxyServer;
            set
            {
                // The switch is held only here and never written to the model. Setting it to false
                // clears address and port, then switches authentication off, which also clears
                // user name and password. One uncheck therefore empties four model fields and
                // raises six PropertyChanged events. Setting it to true clears nothing.
                _useProxyServer = value;
                if (!value)
                {
                    ProxyAddress = string.Empty;
                    ProxyPort = string.Empty;
                    UseProxyAuthentication = false;
                }

                OnChanged(nameof(UseProxyServer));
            }
        }

        public string ProxyAddress
        {
            get => _communicationSettingsModel.ProxyAddress;
            set
            {
                _communicationSettingsModel.ProxyAddress = value;
                OnChanged(nameof(ProxyAddress));
            }
        }

        /// <summary>
        /// The port is held as text; the detect command writes it with the invariant culture.
        /// </summary>
        public string ProxyPort
        {
            get => _communicationSettingsModel.ProxyPort;
            set
            {
                _communicationSettingsModel.ProxyPort = value;
                OnChanged(nameof(ProxyPort));
            }
        }

        public bool UseProxyAuthentication
        {
            get => _useProxyAuthentication;
            set
            {
                _useProxyAuthentication = value;
                if (!value)
                {
                    ProxyUsername = string.Empty;
                    ProxyPassword = string.Empty;
                }

                OnChanged(nameof(UseProxyAuthentication));
            }
        }

        public string ProxyUsername
        {
            get => _communicationSettingsModel.ProxyUsername;
            set
            {
                _communicationSettingsModel.ProxyUsername = value;
                OnChanged(nameof(ProxyUsername));
            }
        }

        public string ProxyPassword
        {
            get => _communicationSettingsModel.ProxyPassword;
            set
            {
                _communicationSettingsModel.ProxyPassword = value;
                OnChanged(nameof(ProxyPassword));
            }
        }

        public bool UseCustomSsl
        {
            get => _communicationSettingsModel.UseCustomSsl;
            set
            {
                // Unlike the proxy switches, this flag is stored in the model. It is set before
                // CustomSsl is cleared.
                _communicationSettingsModel.UseCustomSsl = value;
                if (!value)
                {
                    CustomSsl = string.Empty;
                }

                OnChanged(nameof(UseCustomSsl));
            }
        }

        public string CustomSsl
        {
            get => _communicationSettingsModel.CustomSsl;
            set
            {
                _communicationSettingsModel.CustomSsl = value;
                OnChanged(nameof(CustomSsl));
            }
        }

        public string ConnectionTimeOutInSeconds
        {
            get => _communicationSettingsModel.ConnectionTimeOutInSeconds;
            set
            {
                _communicationSettingsModel.ConnectionTimeOutInSeconds = value;
                OnChanged(nameof(ConnectionTimeOutInSeconds));
            }
        }

        public ICommand DetectProxySettingsCommand
        {
            get
            {
                if (_detectProxySettingsCommand == null)
                {
                    // The command is built once, on first read. DetectProxyDetails either returns
                    // a proxy, whose host and port fill the fields after the proxy switch is
                    // turned on, or throws NoProxyDetectedException, which is shown as an
                    // information box. Port 8080 becomes "8080" whatever the user's culture. Any
                    // other exception from detection leaves the command.
                    _detectProxySettingsCommand = new RelayCommand(
                        p =>
                        {
                            try
                            {
                                var proxy = _communicationSettingsModel.DetectProxyDetails();
                                UseProxyServer = true;
                                ProxyAddress = proxy.Host;
                                ProxyPort = proxy.Port.ToString(CultureInfo.InvariantCulture);
                            }
                            catch (NoProxyDetectedException)
                            {
                                new DialogService().ShowMessageBox("No proxy server was detected.", CAPTION_PROXY,
                                    MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        },
                        p => true);
                }

                return _detectProxySettingsCommand;
            }
        }

        /// <summary>
        /// Loads the stored settings; the loaded certificate becomes the current one, so only a
        /// different certificate counts as changed.
        /// </summary>
        public void RetrieveCommunicationSettings()
        {
            _communicationSettingsModel.RetrieveCommunicationSettings();
            _communicationSettingsModel.CurrentSsl = _communicationSettingsModel.CustomSsl;
            // The certificate switch is derived rather than loaded: it is on exactly when the
            // loaded certificate text is not blank. Whitespace alone counts as off.
            _communicationSettingsModel.UseCustomSsl = !string.IsNullOrWhiteSpace(_communicationSettingsModel.CustomSsl);
            // The backing fields are written directly rather than through the setters, so loading
            // neither clears values nor enables the OK button.
            _useProxyServer = _communicationSettingsModel.UseProxyServer;
            _useProxyAuthentication = _communicationSettingsModel.UseProxyAuthentication;
            // An empty property name tells WPF bindings that every property changed, so each field
            // re-reads the freshly loaded model.
            OnPropertyChanged(string.Empty);

            _loggingChannel?.Log(() => "Successfully updated communication settings UI components.", Severity.Information);
        }

        /// <summary>
        /// Every edit passes through here. This method only ever enables OK; MainViewModel disables
        /// it after a load or a successful save.
        /// </summary>
        private void OnChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
            _mainViewModel.OkButtonIsEnabled = true;
        }
    }
}

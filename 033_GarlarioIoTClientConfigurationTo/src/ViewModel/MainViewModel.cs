/*
 * Coordinates the main window. Initialized builds the six tab view models from the instance
 * factory and starts loading. RetrieveValuesAsync loads the tabs in a fixed order and disables OK.
 * SaveAsync registers the instrument first when needed, saves, resets the tabs and restarts the
 * IoT client when registration, proxy or certificate changes call for it. The restart and the
 * parser reset run off the UI thread while RestartState.IsRestarting is true. Errors are shown in
 * message boxes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Garlario.IoT.Client.Common.Components;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.ConfigurationTool.Exceptions;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.DialogServiceProvider;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel
{
    /// <summary>
    /// View model of the main window: holds the tab view models, loads their values, saves them
    /// (registering the instrument when serial number or size changed) and restarts the IoT client
    /// when a change needs it.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// The steps of a parser reset that succeeded.
        /// </summary>
        [Flags]
        public enum ResetParsingStatusFlags
        {
            /// <summary>
            /// Each step sets its own bit, so stopped, context deleted and started give 1 + 2 + 32
            /// = 35.
            /// </summary>
            None = 0,
            IoTClientStopped = 1,
            ParserStatusContextDeleted = 2,
            ConfigurationFileRepositoryRemoved = 4,
            ParserSettingsReset = 8,
            CloudMessageOutBoxRepositoriesRemoved = 16,
            IoTClientStarted = 32,
            /// <summary>
            /// All six bits together are 63. A result equal to this value means every step
            /// succeeded.
            /// </summary>
            AllStepsSuccessful = IoTClientStopped | ParserStatusContextDeleted | ConfigurationFileRepositoryRemoved |
                                 ParserSettingsReset | CloudMessageOutBoxRepositoriesRemoved | IoTClientStarted
        }

        private const string CAPTION_ERROR = "Error";
        private const string CAPTION_REGISTRATION = "Instrument Registration";
        private ICommand _saveCommand;
        private ICommand _cancelCommand;
        private int _selectedTabIndex;
        private bool _okButtonIsEnabled;
        private readonly IMainModel _mainModel;
        private readonly ILoggingChannel? _loggingChannel;

        public MainViewModel(ILoggingChannelFactory? loggingChannelFactory, IMainModel mainModel)
        {
            _mainModel = mainModel;
            _loggingChannel = loggingChannelFactory?.CreateChannel(typeof(MainViewModel));
        }

        public bool HasAccessRights
        {
            get => _mainModel.HasAccessRights;
            set => _mainModel.HasAccessRights = value;
        }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => SetProperty(ref _selectedTabIndex, value);
        }

        public bool OkButtonIsEnabled
        {
            get => _okButtonIsEnabled;
            set => SetProperty(ref _okButtonIsEnabled, value);
        }

        public StatusViewModel StatusViewModel { get; private set; }

        public SettingsViewModel SettingsViewModel { get; private set; }

        public CommunicationSettingsViewModel CommunicationSettingsViewModel { get; private set; }

        public ObfuscationViewModel ObfuscationViewModel { get; private set; }

        public UpdateViewModel UpdateViewModel { get; private set; }

        public AboutViewModel AboutViewModel { get; private set; }

        /// <summary>
        /// The command can execute only while OkButtonIsEnabled is true. The command does not wait
        /// for the save to finish.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ??= new RelayCommand(async p => await SaveAsync(), p => OkButtonIsEnabled);

        public ICommand CancelCommand => _cancelCommand ??= new RelayCommand(p => Application.Current.MainWindow?.Close(), p => true);

        /// <summary>
        /// Called once the access rights and the tab are set: creates the tab view models (they read
        /// the access rights) and loads their values.
        /// </summary>
        public void Initialized()
        {
            // The tab view models come from the shared instance factory, not from the constructor.
            // They must exist before RetrieveValuesAsync uses them.
            var instanceFactory = InstanceFactory.Instance();
            StatusViewModel = instanceFactory.Get<StatusViewModel>();
            SettingsViewModel = instanceFactory.Get<SettingsViewModel>();
            CommunicationSettingsViewModel = instanceFactory.Get<CommunicationSettingsViewModel>();
            ObfuscationViewModel = instanceFactory.Get<ObfuscationViewModel>();
            UpdateViewModel = instanceFactory.Get<UpdateViewModel>();
            AboutViewModel = instanceFactory.Get<AboutViewModel>();
            SettingsViewModel.IsAdmin = HasAccessRights;
            CommunicationSettingsViewModel.IsAdmin = HasAccessRights;

            // The load is not awaited, so the notification below lets the tabs bind before their
            // values arrive. Failures during loading are handled inside RetrieveValuesAsync.
            _ = RetrieveValuesAsync();
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Loads the values of every tab; what was edited and not saved is dropped.
        /// </summary>
        public async Task RetrieveValuesAsync()
        {
            try
            {
                CommunicationSettingsViewModel.RetrieveCommunicationSettings();
                // SetCurrentProxySettings runs here and after each successful save, each time once
                // the proxy fields hold their stored values.
                _mainModel.SetCurrentProxySettings();
                StatusViewModel.RetrieveStatus();
                await SettingsViewModel.RetrieveInstrumentSettingsAsync();
                // These are the same two resets that SaveAsync calls after saving. OK is then
                // disabled because nothing has been edited yet.
                SettingsViewModel.ResetInstrumentSettings();
                ObfuscationViewModel.ResetObfuscationSettings();
                OkButtonIsEnabled = false;
            }
            catch (Exception e)
            {
                // A failed step skips the remaining loads. OK keeps whatever state it had.
                _loggingChannel?.LogException(() => "Unable to retrieve the configuration.", e);
                ShowError(e.Message, CAPTION_ERROR);
            }
        }

        /// <summary>
        /// Stops the IoT client, removes what the parser knows of the parsed logs and starts the
        /// client again; the flags tell which steps succeeded.
        /// </summary>
        public async Task<ResetParsingStatusFlags> ResetParserContextFileAsync()
        {
            var status = ResetParsingStatusFlags.None;
            // The flag is set before the stop and cleared in finally, so it is reset even when a
            // step throws.
            RestartState.IsRestarting = true;
            try
            {
                // The work runs on a thread-pool thread. Stop returns nothing, so its bit is set
                // once it returns. Each later step adds its bit only when it returns true. An
                // exception skips every remaining step, so if the outbox removal throws, the
                // result is 1|2|4|8 = 15 and the client is not started again.
                await Task.Run(() =>
                {
                    _mainModel.StopIoTClient();
                    status |= ResetParsingStatusFlags.IoTClientStopped;
                    // The constant 0 converts implicitly to the flags type and leaves status
                    // unchanged.
                    status |= _mainModel.DeleteParserStatusContext() ? ResetParsingStatusFlags.ParserStatusContextDeleted : 0;
                    status |= _mainModel.RemoveConfigurationFileRepository() ? ResetParsingStatusFlags.ConfigurationFileRepositoryRemoved : 0;
                    status |= _mainModel.ResetParserSettingToDefaultValue() ? ResetParsingStatusFlags.ParserSettingsReset : 0;
                    status |= _mainModel.RemoveCloudMessageOutBoxRepositories() ? ResetParsingStatusFlags.CloudMessageOutBoxRepositoriesRemoved : 0;
                    status |= _mainModel.StartIoTClient() ? ResetParsingStatusFlags.IoTClientStarted : 0;
                });
            }
            catch (Exception e)
            {
                _loggingChannel?.LogException(() => "Parser reset failed.", e);
            }
            finally
            {
                RestartState.IsRestarting = false;
            }

            _loggingChannel?.Log(() => $"Parser reset finished with {status}.", Severity.Information);
            return status;
        }

        private async Task SaveAsync()
        {
            try
            {
                // Both decisions are taken before the save and the resets that follow it. A
                // restart is needed for registration, a proxy change or a certificate change.
                var isRegistrationNeeded = SettingsViewModel.HasSerialNumberOrSizeChanged();
                var isRestartNeeded = isRegistrationNeeded || _mainModel.IsProxySettingsChanged || _mainModel.IsSslCertificateChanged;
                if (isRegistrationNeeded)
                {
                    // The registration goes out with the proxy settings being edited.
                    _mainModel.UseCurrentProxySettings();
                    // The check short-circuits, so without an IP connection no registration is
                    // attempted. Either failure returns before anything is saved and leaves OK
                    // enabled for a retry.
                    if (!_mainModel.CheckIpConnection() || !await _mainModel.RegisterInstrumentAsync())
                    {
                        ShowError("Unable to register the instrument.", CAPTION_REGISTRATION);
                        return;
                    }
                }

                // A false result stops here with OK still enabled. Nothing is reset and no restart
                // happens.
                if (!await _mainModel.SaveConfigurationAsync())
                {
                    ShowError("Not all settings could be saved. See logfiles for further information.", CAPTION_ERROR);
                    return;
                }

                SettingsViewModel.ResetInstrumentSettings();
                ObfuscationViewModel.ResetObfuscationSettings();
                _mainModel.SetCurrentProxySettings();
                OkButtonIsEnabled = false;

                if (isRestartNeeded)
                {
                    await RestartIoTClientAsync();
                }
            }
            catch (CommunicationException e)
            {
                // The exception carries its own caption; when Title is null, the generic error
                // caption is used. Nothing is logged here.
                ShowError(e.Message, e.Title ?? CAPTION_ERROR);
            }
            catch (Exception e) when (e is FailedToImportSslCertificateException || e is InvalidOperationException || e is FormatException)
            {
                _loggingChannel?.LogException(() => "Unable to save the configuration.", e);
                ShowError(e.Message, CAPTION_ERROR);
            }
        }

        /// <summary>
        /// Unlike the parser reset, this ignores the result of StartIoTClient and does not catch
        /// exceptions, so they reach SaveAsync's handlers. The restarting flag is still cleared in
        /// finally.
        /// </summary>
        private async Task RestartIoTClientAsync()
        {
            RestartState.IsRestarting = true;
            try
            {
                await Task.Run(() =>
                {
                    _mainModel.StopIoTClient();
                    _mainModel.StartIoTClient();
                });
            }
            finally
            {
                RestartState.IsRestarting = false;
            }
        }

        private static void ShowError(string message, string caption)
        {
            new DialogService().ShowMessageBox(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}

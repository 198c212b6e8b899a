/*
 * Backs the instrument settings tab by passing each bound property through to ISettingsModel. Each
 * string setter ignores null, writes the model, recomputes HasChanges and raises the notification.
 * HasChanges comes from comparing the model with its DefaultSerializedValue snapshot.
 * RetrieveInstrumentSettingsAsync loads values and pushes them through those setters, and
 * ResetInstrumentSettings re-snapshots the current values as the new baseline. Three commands pick
 * the log folder, scan the log path for a serial number with cancellation, and reset the parser
 * context through MainViewModel after a confirmation dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.DialogServiceProvider;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel
{
    public class SettingsViewModel : ViewModelBase, ITabItem
    {
        private const string CAPTION_ERROR = "Error";

        private const string CAPTION_CONFIRMATION = "Confirmation";
        /// <summary>
        /// Shown by the WebCamUrl getter whenever the model's URL is empty.
        /// </summary>
        private const string WEB_CAM_EXAMPLE_URL = "https://example.com";
        private ICommand _browseLogFileCommand;
        private ICommand _scanSerialNumberCommand;
        private ICommand _resetParserContextCommand;
        private readonly IDialogService _dialogService;
        private readonly MainViewModel _mainViewModel;
        private readonly ISettingsModel _settingsModel;
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// True while a parser reset runs; the reset command's CanExecute returns false during that
        /// time.
        /// </summary>
        private bool _restartInProcess;

        /// <summary>
        /// Created anew for each scan start and used by the unchecked toggle to cancel the running
        /// scan.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        private ObservableCollection<string> _instrumentSizes;

        public bool HasChanges
        {
            get => _settingsModel.HasChanges;
            // Stored in the model, not in this class, so anything holding the model sees the same
            // flag.
            private set => _settingsModel.HasChanges = value;
        }

        public bool IsParserEnable => _settingsModel.DeviceType != "Spark";

        public SettingsViewModel(ILoggingChannelFactory? loggingChannelFactory, MainViewModel mainViewModel, ISettingsModel settingsModel)
        {
            Header = "Instrument Settings";
            _mainViewModel = mainViewModel;
            _settingsModel = settingsModel;
            _dialogService = new DialogService();

            // The size list is fetched once, at construction.
            InstrumentSizes = _settingsModel.GetListOfInstrumentSizes;
            _loggingChannel = loggingChannelFactory?.CreateChannel(typeof(SettingsViewModel));
        }

        public ObservableCollection<string> InstrumentSizes
        {
            // On first read with no list, an empty collection is created, stored through the
            // private setter and returned.
            get =>_instrumentSizes ?? (InstrumentSizes = new ObservableCollection<string>());
            private set => _instrumentSizes = value;
        }

        public string SelectedInstrumentSize
        {
            get => _settingsModel.SelectedInstrumentSize;
            set
            {
                // Null is ignored, so a binding cannot clear the value; an empty string is
                // accepted and stored.
                if (value != null)
                {
                    _settingsModel.SelectedInstrumentSize = value;
                    CheckForChanges();
                    OnPropertyChanged(nameof(SelectedInstrumentSize));
                }
            }
        }

        public string LogFilePath
        {
            get => _settingsModel.LogFilePath;
            set
            {
                if (value != null)
                {
                    _settingsModel.LogFilePath = value;
                    CheckForChanges();
                    OnPropertyChanged(nameof(LogFilePath));
                }
            }
        }

        public string SerialNumber
        {
            get => _settingsModel.SerialNumber;
            set
            {
                if (value != null)
                {
                    _settingsModel.SerialNumber = value;
                    CheckForChanges();
                    OnPropertyChanged(nameof(SerialNumber));
                }
            }
        }

        public string Alias
        {
            get => _settingsModel.Alias;
            set
            {
                if (value != null)
                {
                    _settingsModel.Alias = value;
                    CheckForChanges();
                    OnPropertyChanged(nameof(Alias));
                }
            }
        }

        public string Location
        {
            get => _settingsModel.Location;
            set
            {
                if (value != null)
                {
                    _settingsModel.Location = value;
                    CheckForChanges();
                    OnPropertyChanged(nameof(Location));
                }
            }
        }

        public string WebCamUrl
        {
            // Requires a non-null WebCamUrl in the model; an empty OriginalString is displayed as
            // the placeholder.
            get => _settingsModel.WebCamUrl.OriginalString == string.Empty ? WEB_CAM_EXAMPLE_URL : _settingsModel.WebCamUrl.OriginalString;
            set
            {
                if (value != null)
                {
                    // Both branches build an absolute Uri from the text. A relative or malformed
                    // value such as "abc" makes new Uri throw UriFormatException before anything
                    // is stored.
                    _settingsModel.WebCamUrl = value == WEB_CAM_EXAMPLE_URL ? new Uri(WEB_CAM_EXAMPLE_URL) : new Uri(value);
                    CheckForChanges();
                    OnPropertyChanged(nameof(WebCamUrl));
                }
            }
        }

        public bool IsScanButtonChecked
        {
            get => _settingsModel.IsScanButtonChecked;
            set
            {
                // The toggle state is not part of change tracking, so CheckForChanges is not
                // called here.
                if (_settingsModel.IsScanButtonChecked != value)
                {
                    _settingsModel.IsScanButtonChecked = value;
                    OnPropertyChanged(nameof(IsScanButtonChecked));
                }
            }
        }

        public ICommand BrowseLogFilePathCommand
        {
            get
            {
                if (_browseLogFileCommand == null)
                {
                    _browseLogFileCommand = new RelayCommand(
                        p =>
                        {
                            OpenFileChooserForLogFilePath();
                        },
                        p => true);
                }

                return _browseLogFileCommand;
            }
        }

        public ICommand ScanSerialNumberCommand
        {
            get
            {
                if (_scanSerialNumberCommand == null)
                {
                    _scanSerialNumberCommand = new RelayCommand(
                        async p =>
                        {
                            // The parameter is the toggle's new state: checked starts a scan,
                            // unchecked cancels the scan started earlier.
                            if ((bool)p)
                            {
                                _tokenSource = new CancellationTokenSource();
                                // The scan reads the model's current log path, so a path changed
                                // in this tab is used at once.
                                string serialNr = await _settingsModel.ScanForSerialNumberAsync(
                                        _settingsModel.LogFilePath, _tokenSource.Token);

                                // A null or blank result leaves the existing serial number
                                // untouched.
                                if (!string.IsNullOrWhiteSpace(serialNr))
                                {
                                    SerialNumber = serialNr;

                                    _loggingChannel?.Log(() => $"Successfully scanned serial number {serialNr}.",
                                        Severity.Information);
                                }

                                // The toggle is released once the awaited scan returns, whether or
                                // not a number was found.
                                IsScanButtonChecked = false;
                            }
                            else
                            {
                                _tokenSource.Cancel();
                            }
                        },
                        p => true);
                }

                return _scanSerialNumberCommand;
            }
        }

        public ICommand ResetParserContextCommand
        {
            get
            {
                if (_resetParserContextCommand == null)
                {
                    _resetParserContextCommand = new RelayCommand(
                        async p =>
                        {
                            var resetParsingMessage = new System.Text.StringBuilder(
                                "If you reset parsing, all log files will be parsed again, potentially resulting ");
                            resetParsingMessage.Append(
                                "in duplicate data and will require a restart of the control application. Are you sure you want to Reset Parsing?");

                            var result = _dialogService.ShowMessageBox(resetParsingMessage.ToString(),
                                CAPTION_CONFIRMATION, MessageBoxButton.YesNo, MessageBoxImage.Warning);

                            // Any answer other than Yes, including closing the dialog, aborts the
                            // reset.
                            if (result != MessageBoxResult.Yes)
                            {
                                return;
                            }

                            // Blocks a second reset through CanExecute and drops admin rights
                            // while the reset is awaited.
                            _restartInProcess = true;
                            IsAdmin = false;
                            var parsingStatus = await _mainViewModel.ResetParserContextFileAsync();
                            // Any outcome other than AllStepsSuccessful produces the same generic
                            // error box; details are only in the log.
                            if (parsingStatus != MainViewModel.ResetParsingStatusFlags.AllStepsSuccessful)
                            {
                                _dialogService.ShowMessageBox(
                                    "Parsing reset failed. See logfiles for further information.",
                                    CAPTION_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            // Recomputes HasChanges and re-enables the OK button before the reset
                            // command becomes usable again.
                            CheckForChanges();
                            _restartInProcess = false;
                            IsAdmin = true;
                        },
                        p => !_restartInProcess);
                }

                return _resetParserContextCommand;
            }
        }

        public void ResetInstrumentSettings()
        {
            // The snapshot is taken first, so later IsDataChange calls compare against exactly
            // these values.
            _settingsModel.DefaultSerializedValue = _settingsModel.Serialize();
            HasChanges = false;

            _loggingChannel?.Log(() => "Successfully serialized instrument settings values.",
                Severity.Information);
        }

        /// <summary>
        /// Compares the concatenation with the stored value; for example, serial "A1" and size "L"
        /// give "A1L". It is false whenever no size is selected.
        /// </summary>
        public bool HasSerialNumberOrSizeChanged()
        {
            return !string.IsNullOrWhiteSpace(SelectedInstrumentSize) &&
                   _settingsModel.CurrentSerialNumberAndSize != SerialNumber + SelectedInstrumentSize;
        }

        public async Task RetrieveInstrumentSettingsAsync()
        {
            await _settingsModel.RetrieveInstrumentSettingsAsync();
            // Runs after loading, so the setters see the freshly loaded model values.
            UpdateViewData();
        }

        private void UpdateViewData()
        {
            // Each assignment writes the model's own value back through its setter. Each one
            // therefore reruns CheckForChanges and raises its notification.
            LogFilePath = _settingsModel.LogFilePath;
            Alias = _settingsModel.Alias;
            SerialNumber = _settingsModel.SerialNumber;
            Location = _settingsModel.Location;
            WebCamUrl = _settingsModel.WebCamUrl.OriginalString;
            SelectedInstrumentSize = _settingsModel.SelectedInstrumentSize;

            _loggingChannel?.Log(() => "Successfully updated instrument settings UI components.",
                Severity.Information);
        }

        private void OpenFileChooserForLogFilePath()
        {
            string pathChosen = null;
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                // The dialog opens at the current log path.
                folderBrowserDialog.SelectedPath =_settingsModel.LogFilePath;
                var fdgResult = folderBrowserDialog.ShowDialog();
                // Only OK with a non-blank folder is accepted; cancelling keeps the current path.
                if (fdgResult == System.Windows.Forms.DialogResult.OK
                    && !string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
                {
                    pathChosen = folderBrowserDialog.SelectedPath;
                }
            }

            if (pathChosen != null)
            {
                // Goes through the property so change tracking and the notification run.
                LogFilePath = pathChosen;
            }
        }

        private void CheckForChanges()
        {
            HasChanges = _settingsModel.IsDataChange();
            _mainViewModel.OkButtonIsEnabled = true;
        }
    }
}

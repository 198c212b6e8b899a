using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel
{
    public class ObfuscationViewModel : ViewModelBase, ITabItem
    {
        private ICommand _configureCommand;
        private readonly MainViewModel _mainViewModel;
        private readonly IObfuscationModel _obfuscationModel;

        private readonly ILoggingChannel _loggingChannel;
        private readonly ILoggingChannelFactory? _loggingChannelFactory;
        public bool HasChanges { get; private set; }

        /// <summary>
        /// Case-sensitive string comparison, so a device type of "spark" still enables the parser.
        /// </summary>
        public bool IsParserEnable => _obfuscationModel.DeviceType != "Spark";

        public ObfuscationViewModel(ILoggingChannelFactory? loggingChannelFactory, MainViewModel mainViewModel, IObfuscationModel obfuscationModel)
        {
            Header = "Obfuscation";
            _mainViewModel = mainViewModel;
            _obfuscationModel = obfuscationModel;
            // Read once here, so later changes to HasAccessRights on the main view model do not
            // reach this tab.
            IsAdmin = _mainViewModel.HasAccessRights;

            _loggingChannelFactory = loggingChannelFactory;
            // Null when no factory is passed; every log call below uses ?. for that reason.
            _loggingChannel = _loggingChannelFactory?.CreateChannel(typeof(ObfuscationViewModel));

            GetObfuscationDataFromViewModel();
        }

        public Dictionary<string, ObfuscationSelectionViewModel> ViewModels
        {
            get => _obfuscationModel.ViewModels;
            // A null assignment is ignored and the existing dictionary is kept.
            private set
            {
                if (value != null)
                {
                    _obfuscationModel.ViewModels = value;
                }
            }
        }

        public bool IsObfuscationEnabled
        {
            get => _obfuscationModel.IsObfuscationEnabled;
            set
            {
                if (!value)
                {
                    foreach (var viewModel in ViewModels)
                    {
                        viewModel.Value.IsObfuscationSelected = false;
                    }
                }

                // The model is written, changes rechecked and the notification raised only when
                // the value really differs.
                if (value != _obfuscationModel.IsObfuscationEnabled)
                {
                    _obfuscationModel.IsObfuscationEnabled = value;
                    CheckForChanges();
                    OnPropertyChanged(nameof(IsObfuscationEnabled));
                }
            }
        }

        public ObfuscationSelectionViewModel Selection
        {
            get => _obfuscationModel.Selection;
            set
            {
                if (value != _obfuscationModel.Selection)
                {
                    _obfuscationModel.Selection = value;
                    OnPropertyChanged(nameof(Selection));
                }
            }
        }

        public ICommand ConfigureCommand
        {
            get
            {
                if (_configureCommand == null)
                {
                    _configureCommand = new RelayCommand(
                        p =>
                        {
                            // The command parameter must be a string key present in ViewModels; a
                            // non-string throws InvalidCastException and an unknown key throws
                            // KeyNotFoundException.
                            var key = (string)p;
                            Selection = ViewModels[key];
                        },
                        p => true);
                }

                return _configureCommand;
            }
        }

        public void ResetObfuscationSettings()
        {
            // The flag is cleared and a new baseline snapshot taken, but OkButtonIsEnabled on the
            // main view model is left as it was.
            HasChanges = false;
            _obfuscationModel.SelectedSerializedObfuscation =
                _obfuscationModel.Serialize();

            foreach (var obs in ViewModels)
            {
                obs.Value.ResetSettingsValues();
            }

            _loggingChannel?.Log(() => "Successfully serialized obfuscation values.",
                Severity.Information);
        }

        public void CheckForChanges()
        {
            if (_obfuscationModel.SelectedSerializedObfuscation == null)
            {
                return;
            }

            var hasChanges = _obfuscationModel.IsDataChange();
            // Only a transition of the flag updates the OK button and logs; repeated identical
            // results do nothing.
            if (HasChanges == hasChanges)
            {
                return;
            }

            HasChanges = hasChanges;
            _mainViewModel.OkButtonIsEnabled = HasChanges;

            _loggingChannel?.Log(() => $"Check for Obfuscation change : {hasChanges}.", Severity.Information);
        }

        private void GetObfuscationDataFromViewModel()
        {
            _obfuscationModel.RetrieveObfuscationConfiguration();
            // The dictionary lives in the model, so it is cleared to keep Add below from throwing
            // on keys already present.
            ViewModels.Clear();
            foreach (var obfuscation in _obfuscationModel.Obfuscations)
            {
                ObfuscationSelectionViewModel vm =
                    new ObfuscationSelectionViewModel(_loggingChannelFactory, obfuscation.Key,
                        obfuscation.Value, _mainViewModel, this);
                // Lets this tab clear Selection once the last entry is deselected.
                vm.PropertyChanged += ObfuscationSelectionViewModel_PropertyChanged;

                ViewModels.Add(obfuscation.Key, vm);
            }

            Selection = null;
            IsObfuscationEnabled = _obfuscationModel.IsObfuscationEnabled;
            // The snapshot is taken after the clearing above, so the baseline already reflects
            // deselected entries.
            _obfuscationModel.SelectedSerializedObfuscation =
                _obfuscationModel.Serialize();

            _loggingChannel?.Log(() => "Successfully created obfuscation configuration selection model.",
                Severity.Information);
        }

        private void ObfuscationSelectionViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _loggingChannel?.Log(() => "Obfuscation selected property changed.", Severity.Information);
            // Selection is dropped only when no entry remains selected; if any entry is still
            // selected, Selection stays unchanged.
            if (!_obfuscationModel.ViewModels.Any(s => s.Value.IsObfuscationSelected==true))
            {
                Selection = null;
            }
        }
    }
}

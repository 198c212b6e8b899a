/*
 * Shows the reachability of three fixed endpoints and a status list taken from IStatusModel. The
 * model raises UrlStatusRetrievedAction with a map from endpoint string to availability. The
 * handler turns each bool into a StatusStates value and routes it through _urlStatusMapping to the
 * matching property, whose SetProperty raises the notification. RetrieveStatus copies the model's
 * status list into the view only when retrieval reports success. The refresh command delegates all
 * reloading to MainViewModel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using static Garlario.IoT.Client.ConfigurationTool.CustomControl.HeaderElementControl;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.ConfigurationTool.ViewModel.Components;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel
{
    public class StatusViewModel : ViewModelBase, ITabItem
    {
        /// <summary>
        /// These strings are the dictionary keys and must equal the keys the model reports exactly,
        /// since lookup is ordinal and case-sensitive.
        /// </summary>
        private const string LoginGarlarioCom = "login.garlario.com";
        private const string GarlarioIotHubProdAzureDevicesNet = "garlario-iot-hub-prod.azure-devices.net";
        private const string HttpsDigitalGarlarioComOrganizationManagement = "https://digital.garlario.com/organizationmanagement";
        private ICommand _refreshCommand;
        /// <summary>
        /// Every endpoint shows as available until the model reports otherwise.
        /// </summary>
        private StatusStates _loginGarlarioComStatus = StatusStates.Available;
        private StatusStates _digitalGarlarioComStatus = StatusStates.Available;
        private StatusStates _garlarioIotHubStatus = StatusStates.Available;

        public StatusStates LoginGarlarioComStatus { get => _loginGarlarioComStatus; set => SetProperty(ref _loginGarlarioComStatus, value); }
        
        public StatusStates DigitalGarlarioComStatus { get => _digitalGarlarioComStatus; set => SetProperty(ref _digitalGarlarioComStatus, value); }

        public StatusStates GarlarioIotHubStatus { get => _garlarioIotHubStatus; set => SetProperty(ref _garlarioIotHubStatus, value); }

        private readonly IStatusModel _statusModel;
        private readonly MainViewModel _mainViewModel;
        private readonly ILoggingChannel? _loggingChannel;
        private readonly Dictionary<string, Action<StatusStates>> _urlStatusMapping;
        

        public StatusViewModel(ILoggingChannelFactory? loggingChannelFactory, MainViewModel mainViewModel,
            IStatusModel statusModel)
        {
            Header = "Status";
            _statusModel = statusModel;
            _statusModel.UrlStatusRetrievedAction += OnUrlStatusRetrievedAction;
            _loggingChannel = loggingChannelFactory?.CreateChannel(typeof(StatusViewModel));

            // The constructor writes the Refresh caption into the model, replacing any label it
            // held.
            ButtonWaitRefreshLabel = ButtonCaption.Refresh;
            _mainViewModel = mainViewModel;
            // Maps each endpoint key to the setter of its own property. A new endpoint needs a
            // constant, a property and an entry here.
            _urlStatusMapping = new Dictionary<string, Action<StatusStates>>
            {
                { LoginGarlarioCom, (status) => LoginGarlarioComStatus = status },
                { GarlarioIotHubProdAzureDevicesNet, (status) => GarlarioIotHubStatus = status },
                { HttpsDigitalGarlarioComOrganizationManagement, (status) => DigitalGarlarioComStatus = status },
            };
        }

        private void OnUrlStatusRetrievedAction(Dictionary<string, bool> results)
        {
            foreach (var result in results)
            {
                var status = ConvertBoolToStatusStates(result.Value);
                // Keys without a mapping are skipped, so extra results from the model do nothing.
                if (_urlStatusMapping.TryGetValue(result.Key, out var statusAction)){
                    statusAction(status);
                }
            }
        }

        public ObservableDictionary<string, string> Status
        {
            get => _statusModel.Status;
            set
            {
                // Null is ignored and keeps the previous status list.
                if (value != null)
                {
                    _statusModel.Status = value;
                    OnPropertyChanged(nameof(Status));
                }
            }
        }

        public string ButtonWaitRefreshLabel
        {
            get => _statusModel.ButtonLabel;
            set
            {
                // Blank labels are rejected, so the button never loses its caption through this
                // setter.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _statusModel.ButtonLabel = value;
                    OnPropertyChanged(nameof(ButtonWaitRefreshLabel));
                }
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    _refreshCommand = new RelayCommand(
                        async p =>
                        {
                            // Refresh reloads through the main view model, not through this
                            // class's RetrieveStatus directly.
                            await _mainViewModel.RetrieveValuesAsync();
                        },
                        p => true);
                }

                return _refreshCommand;
            }
        }

        public void RetrieveStatus()
        {
            // A false result leaves the displayed list unchanged and logs nothing.
            if (_statusModel.RetrieveStatus())
            {
                UpdateViewData();

                _loggingChannel?.Log(() => "Successfully retrieved status list.", Severity.Information);
            }
        }

        private void UpdateViewData()
        {
            // Assigns the model's own list back to itself; this raises the Status notification
            // when the list is not null.
            Status = _statusModel.Status;
        }

        /// <summary>
        /// true maps to Available and false to NotAvailable.
        /// </summary>
        private static StatusStates ConvertBoolToStatusStates(bool isAvailable) => isAvailable
            ? StatusStates.Available
            : StatusStates.NotAvailable;
    }
}

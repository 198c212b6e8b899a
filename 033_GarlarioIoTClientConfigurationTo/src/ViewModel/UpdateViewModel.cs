/*
 * Backs the software update tab, showing the IUpdateModel title, description and package list. It
 * also exposes visibility flags derived from the model. At construction InitializePendingUpdate
 * either replaces the packages with a single entry built from PendingUpdates or, when none is
 * pending, sizes the grid from the model. The Update command installs and then shuts the
 * application down. Dismiss and RemindMeLater call the model and send the main window back to tab
 * 0. Show release notes turns an InvalidOperationException into a warning box.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel
{
    public class UpdateViewModel : ViewModelBase, ITabItem
    {
        private ICommand _dismiss;
        private ICommand _updateCommand;
        private ICommand _remindMeLater;
        private ICommand _showReleaseNotes;
        /// <summary>
        /// Assigned only when no update is pending, at construction.
        /// </summary>
        private GridLength _updateGridSize;
        private readonly IUpdateModel _updateModel;
        private readonly MainViewModel _mainViewModel;
        private readonly ILoggingChannel? _loggingChannel;

        /// <summary>
        /// These read-only properties raise no notification, so the view gets their values only
        /// when the binding reads them.
        /// </summary>
        public string UpdateTitle => _updateModel.Title;

        public string UpdateDescription => _updateModel.Description;

        /// <summary>
        /// Hidden keeps the element's layout space, unlike Collapsed.
        /// </summary>
        public Visibility HasReleaseNotes => _updateModel.HasReleaseNotes ? Visibility.Visible : Visibility.Hidden;

        public Visibility HasAvailableUpdates => _updateModel.HasAvailableUpdates ? Visibility.Visible : Visibility.Hidden;

        public UpdateViewModel(ILoggingChannelFactory? loggingChannelFactory, MainViewModel mainViewModel, IUpdateModel updateModel)
        {
            Header = "Software Updates";
            _mainViewModel = mainViewModel;
            _updateModel = updateModel;
            _loggingChannel = loggingChannelFactory?.CreateChannel(typeof(UpdateViewModel));

            InitializePendingUpdate();
        }

        public GridLength UpdateGridSize
        {
            get => _updateGridSize;
            set
            {
                // Equal values return early, so no redundant notification is raised.
                if (_updateGridSize == value)
                {
                    return;
                }

                _updateGridSize = value;
                OnPropertyChanged(nameof(UpdateGridSize));
            }
        }

        public ObservableCollection<Package> Packages
        {
            get => _updateModel.Packages;

            set
            {
                // Null is ignored and keeps the current list.
                if (value == null)
                {
                    return;
                }

                _updateModel.Packages = value;
                OnPropertyChanged(nameof(Packages));
            }
        }

        public ICommand UpdateCommand
        {
            get
            {
                if (_updateCommand == null)
                {
                    _updateCommand = new RelayCommand(
                        p =>
                        {
                            // Update returns before Shutdown is requested.
                            _updateModel.Update();
                            Application.Current.Shutdown();
                            _loggingChannel?.Log(()=>"Successfully updated the packages.", Severity.Information);
                        },
                        p => true);
                }

                return _updateCommand;
            }
        }

        public ICommand DismissCommand
        {
            get
            {
                if (_dismiss == null)
                {
                    _dismiss = new RelayCommand(
                        p =>
                        {
                            _updateModel.Dismiss();
                            // Tab index 0 is the first tab of the main view.
                            _mainViewModel.SelectedTabIndex = 0;

                            _loggingChannel?.Log(()=>"Successfully dismissed.", Severity.Information);
                        },
                        p => true);
                }

                return _dismiss;
            }
        }

        public ICommand RemindMeLaterCommand
        {
            get
            {
                if (_remindMeLater == null)
                {
                    _remindMeLater = new RelayCommand(
                        p =>
                        {
                            _updateModel.UpdateLater();
                            _mainViewModel.SelectedTabIndex = 0;

                            _loggingChannel?.Log(() => "Successfully selected remind me later.", Severity.Information);
                        },
                        p => true);
                }

                return _remindMeLater;
            }
        }

        public ICommand ShowReleaseNoteCommand
        {
            get
            {
                if (_showReleaseNotes == null)
                {

                    _showReleaseNotes = new RelayCommand(
                        p =>
                        {
                            // Only InvalidOperationException is caught and shown with its message;
                            // any other exception propagates out of the command.
                            try
                            {
                                _updateModel.ShowReleaseNote();
                            }
                            catch (System.InvalidOperationException e)
                            {
                                MessageBox.Show(e.Message, "Update", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        },
                        p => true);
                }

                return _showReleaseNotes;
            }
        }

        private void InitializePendingUpdate()
        {
            // A pending update replaces the package list with one entry copied field by field from
            // PendingUpdates.
            if (_updateModel.PendingUpdates != null)
            {
                _updateModel.Packages = new ObservableCollection<Package>(new List<Package>
                {
                    new Package
                    {
                        Name = _updateModel.PendingUpdates.Name,
                        Version = _updateModel.PendingUpdates.Version,
                        Description = _updateModel.PendingUpdates.Description,
                        ReleaseNotesFilePath = _updateModel.PendingUpdates.ReleaseNotesFilePath
                    }
                });
            }
            else
            {
                // new GridLength(double) creates a pixel length and throws ArgumentException for a
                // negative, NaN or infinite size.
                UpdateGridSize = new GridLength(_updateModel.GridSize);
            }
            // Logged in both branches.
            _loggingChannel?.Log(()=> "Successfully initialized pending updates.", Severity.Information);
        }
    }
}

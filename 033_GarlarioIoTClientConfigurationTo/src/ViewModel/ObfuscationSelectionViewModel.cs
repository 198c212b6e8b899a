using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel;

/// <summary>
/// The view model for obfuscation selection.
/// </summary>
public class ObfuscationSelectionViewModel : ViewModelBase
{
    /// <summary>
    /// Serialized snapshot of the model that edits are compared with; while it is null,
    /// CheckForChanges always reports no changes.
    /// </summary>
    private string? _defaultSettingsValues;
    private readonly MainViewModel _mainViewModel;
    private readonly ObfuscationViewModel? _obfuscationViewModel;
    private readonly IObfuscationSelectionModel _obfuscationSelectionModel;
    private readonly ILoggingChannel? _loggingChannel;

    /// <summary>
    /// Instantiate the type.
    /// </summary>
    public ObfuscationSelectionViewModel(ILoggingChannelFactory? loggingChannelFactory, string methodName,
        ObfuscationConfigurationProperty? obfuscation, MainViewModel mainViewModel,
        ObfuscationViewModel? obfuscationViewModel)
    {
        // The parent view models are stored before any property is set, because the setters below
        // already call CheckForChanges.
        _obfuscationSelectionModel = new ObfuscationSelectionModel();
        _mainViewModel = mainViewModel;
        _obfuscationViewModel = obfuscationViewModel;
        MethodName = methodName;
        if (obfuscation != null)
        {
            ObfuscationMode = obfuscation.ObfuscationMode == ObfuscationModes.NotSelected
                ? ObfuscationModes.NoObfuscation
                : obfuscation.ObfuscationMode;
            Mask = obfuscation.Mask;
            Replacements =
                new ObservableCollection<ObfuscationConfigurationPropertyEntry>(obfuscation
                    .Replacements);
            IsObfuscationSelected = obfuscation.ObfuscationMode != ObfuscationModes.NotSelected;
        }

        // The baseline is taken after the incoming values are applied, so they count as unchanged.
        // The logging channel is created only afterwards, so the setter calls above log nothing.
        _defaultSettingsValues = _obfuscationSelectionModel.Serialize();
        _loggingChannel = loggingChannelFactory?.CreateChannel(typeof(ObfuscationSelectionViewModel));
    }

    /// <summary>
    /// Get the currently selected obfuscation.
    /// </summary>
    public ObfuscationConfigurationProperty? GetSelectedObfuscation()
    {
        _loggingChannel?.Log(() => "Get the selected obfuscation.", Severity.Trace);

        // Re-captures the baseline from the current state, but HasChanges keeps its value until
        // the next change check or ResetSettingsValues.
        _defaultSettingsValues = _obfuscationSelectionModel.Serialize();
        return new ObfuscationConfigurationProperty
        {
            Name = MethodName,
            ObfuscationMode =
                IsObfuscationSelected ? ObfuscationMode : ObfuscationModes.NotSelected,
            Mask = Mask,
            Replacements = Replacements.ToArray(),
        };
    }


    /// <summary>
    /// Reset all settings values.
    /// </summary>
    public void ResetSettingsValues()
    {
        _defaultSettingsValues = _obfuscationSelectionModel.Serialize();

        HasChanges = false;
        _loggingChannel?.Log(() => "Successfully serialized the selected obfuscation.", Severity.Trace);
    }

    /// <summary>
    /// Gets or sets the value that indicates if there are some changes made.
    /// </summary>
    public bool HasChanges { get; private set; }

    /// <summary>
    /// Gets or sets the obfuscation mode.
    /// </summary>
    public ObfuscationModes ObfuscationMode
    {
        get => _obfuscationSelectionModel.ObfuscationMode;
        set
        {
            _obfuscationSelectionModel.ObfuscationMode = value;
            // This setter has no equality check, so assigning the same mode still reruns the check
            // and raises the notification.
            CheckForChanges();
            OnPropertyChanged(nameof(ObfuscationMode));
        }
    }

    /// <summary>
    /// Gets or sets the property of the obfuscation mask.
    /// </summary>
    public string? Mask
    {
        get => _obfuscationSelectionModel.Mask;
        set
        {
            if (value != _obfuscationSelectionModel.Mask)
            {
                _obfuscationSelectionModel.Mask = value;
                CheckForChanges();
                OnPropertyChanged(nameof(Mask));
            }
        }
    }

    /// <summary>
    /// Gets or sets the property of replacements.
    /// </summary>
    public ObservableCollection<ObfuscationConfigurationPropertyEntry> Replacements
    {
        get => _obfuscationSelectionModel.Replacements;
        set
        {
            // A null assignment is ignored. Only replacing the whole collection runs the change
            // check here; editing items inside the collection does not.
            if (value != null)
            {
                _obfuscationSelectionModel.Replacements = value;
                CheckForChanges();
                OnPropertyChanged(nameof(Replacements));
            }
        }
    }

    /// <summary>
    /// Gets or sets the value indicating if the obfuscation is selected.
    /// </summary>
    public bool IsObfuscationSelected
    {
        get => _obfuscationSelectionModel.IsObfuscationSelected;
        set
        {
            if (value != _obfuscationSelectionModel.IsObfuscationSelected)
            {
                _obfuscationSelectionModel.IsObfuscationSelected = value;
                CheckForChanges();
                OnPropertyChanged(nameof(IsObfuscationSelected));
            }
        }
    }

    /// <summary>
    /// Gets or sets the method name.
    /// </summary>
    public string MethodName
    {
        get => _obfuscationSelectionModel.MethodName;
        set
        {
            // Null, empty or whitespace names are ignored, and the previous name stays.
            if (!string.IsNullOrWhiteSpace(value))
            {
                _obfuscationSelectionModel.MethodName = value;
                CheckForChanges();
                OnPropertyChanged(nameof(MethodName));
            }
        }
    }

    private void CheckForChanges()
    {
        _obfuscationViewModel?.CheckForChanges();
        var hasChanges = _defaultSettingsValues != null &&
                         _defaultSettingsValues != _obfuscationSelectionModel.Serialize();
        // Acts only when the flag flips. The OK button is then enabled whether edits appeared or
        // were undone.
        if (HasChanges == hasChanges)
            return;

        HasChanges = hasChanges;
        _mainViewModel.OkButtonIsEnabled = true;
        _loggingChannel?.Log(() => $"Selected obfuscation has changed: {hasChanges}.", Severity.Trace);
    }
}

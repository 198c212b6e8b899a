/*
 * Reads and writes the instrument settings shown in the configuration UI. Most values come from
 * the parser, connection, setup and configuration-management repositories exposed by ServiceBase.
 * The alias lives on a running IoT client reached through IClientSettings, so alias reads and
 * writes first check that this server is running. SaveInstrumentSettingsAsync runs a chain of
 * per-field helpers. Each helper compares a model value with its LastUpdated snapshot, writes it
 * only if it changed, and passes along a flag saying whether connection settings must be saved.
 * Serial-number scanning runs a single-run parser inside a started task, and DisposeAsync releases
 * the client.
 */
using System.Collections.ObjectModel;
using System.Globalization;

using Grpc.Core;

using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationTool.DataHarvester;
using Garlario.IoT.Client.ConfigurationTool.Exceptions;
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.DialogServiceProvider;
using Garlario.IoT.Client.SingleRunParser;
using Garlario.IoTClient.Contracts.Settings;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Services;

/// <summary>
/// Stores all instrument settings from UI to repository
/// and reads settings parameters from the repository
/// </summary>
internal class SettingsService : ServiceBase, ISettingsService
{
    /// <summary>
    /// Used for alias reads and writes, and disposed by DisposeAsync.
    /// </summary>
    private readonly IClientSettings _propertyUpdaterClient;
    private readonly ILoggingChannel _loggingChannel;
    /// <summary>
    /// Kept so each scan can give its new SingleRunParser a logging factory.
    /// </summary>
    private readonly ILoggingChannelFactory _loggingChannelFactory;

    /// <summary>
    /// Fallback shown when no webcam URL is stored. SaveWebCamUrl will not store this exact value,
    /// so the placeholder never ends up in the repository.
    /// </summary>
    private const string WEB_CAM_EXAMPLE_URL = "https://example.com";
    /// <summary>
    /// Pause after an alias update before the save continues.
    /// </summary>
    private const int WAIT_TIME_IN_MILLISECONDS = 1000;
    /// <summary>
    /// Ensures DisposeAsync disposes the client at most once.
    /// </summary>
    private bool _isAlreadyDisposed;

    /// <summary>
    /// Instantiate this class with injected repository
    /// </summary>
    public SettingsService
        (ILoggingChannelFactory loggingChannelFactory,
         IRepositoryHolder repository,
         IClientSettings propertyUpdaterClient)
        : base(repository)
    {
        _loggingChannelFactory = loggingChannelFactory;
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SettingsService));
        _propertyUpdaterClient = propertyUpdaterClient;
    }


    /// <summary>
    /// Retrieves log  file path
    /// </summary>
    /// <returns></returns>
    public string RetrieveLogFilePath()
    {
        var result = ParserSettingsRepository.Data.HistoricalLogPath;
        _loggingChannel.Log(() => $"Read log file path from repository {result}.");
        return result;
    }

    /// <summary>
    /// Retrieves serial number
    /// </summary>
    /// <returns></returns>
    public string RetrieveSerialNumber()
    {
        var result = ConnectionSettingsRepository.Data.SerialNumber;
        _loggingChannel.Log(() => $"Read serial number from repository {result}.");
        return result;
    }

    /// <summary>
    /// Retrieves alias value from the IoT server repository
    /// </summary>
    /// <returns></returns>
    public async Task<string> RetrieveAliasAsync()
    {
        // When the client is not running, this returns an empty string with a warning instead of
        // throwing, so the UI just shows a blank alias.
        if (!await _propertyUpdaterClient.IsServerRunningAsync())
        {
            _loggingChannel.Log(() => "IoT Client is not running to read Alias value from the server repository.",
                                Severity.Warning);
            return string.Empty;
        }

        var prop = await _propertyUpdaterClient.GetPropertyAsync(ClientPropertyType.Alias);
        _loggingChannel.Log(() => $"Read Alias value from server repository {prop.Value}.");
        return prop.Value;
    }

    /// <summary>
    /// Retrieves location
    /// </summary>
    /// <returns></returns>
    public string RetrieveLocation()
    {
        var result = ConnectionSettingsRepository.Data.Location;
        _loggingChannel.Log(() => $"Read location from repository {result}.");
        return result;
    }

    /// <summary>
    /// Retrieves web cam url
    /// </summary>
    /// <returns></returns>
    public Uri RetrieveWebCamUrl()
    {
        // A null or empty stored URL falls back to the placeholder. A non-empty stored value that
        // is not an absolute URI makes the Uri constructor throw UriFormatException.
        var result = new Uri(!string.IsNullOrEmpty(ConnectionSettingsRepository.Data.WebcamUrl)
                                 ? ConnectionSettingsRepository.Data.WebcamUrl
                                 : WEB_CAM_EXAMPLE_URL);
        _loggingChannel.Log(() => $"Read WebCam url from repository {result}.");
        return result;
    }

    /// <summary>
    /// Retrieves application log path
    /// </summary>
    /// <param name="platform">platform name</param>
    /// <returns></returns>
    public string GetApplicationLogPath(string platform)
    {
        string applicationLogPath = string.Empty;
        // The instrument name is matched case-insensitively and the first match wins. An unknown
        // platform leaves the path as an empty string.
        var instrumentInfo = SetupConfigurationRepository.Instruments.FirstOrDefault(x => x.Name.Equals(platform, StringComparison.OrdinalIgnoreCase));
        if (instrumentInfo is not null)
        {
            applicationLogPath = instrumentInfo.ApplicationLogPath;
        }

        _loggingChannel.Log(() => $"Read application path from repository {applicationLogPath}.");
        return applicationLogPath;
    }

    /// <summary>
    /// Retrieves instrumentId
    /// </summary>
    /// <returns></returns>
    public IInstrumentId RetrieveInstrumentId()
    {
        var result = ConfigurationManagementRepository.InstrumentId;
        _loggingChannel.Log(() => $"Read instrumentId from repository {result?.SerialNumber}.");
        return result;
    }

    /// <summary>
    /// Returns the corresponding list of instrument sizes available for the selected platform.
    /// </summary>
    /// <returns>List<string> of instrumentsizes</returns>
    public ObservableCollection<string> RetrieveListOfInstrumentSizes()
    {
        var instrumentSizes = new ObservableCollection<string>();
        // Without an InstrumentId the platform name is null, no instrument name equals it, and an
        // empty collection is returned.
        var platformName = ConfigurationManagementRepository.InstrumentId?.Type.ToUpperInvariant();

        // Sizes are converted with the invariant culture, so an integer size of 96 becomes "96".
        SetupConfigurationRepository.Instruments
            .FirstOrDefault(x => x.Name.Equals(platformName, StringComparison.OrdinalIgnoreCase))
            ?.InstrumentSizes.ForEach(x => instrumentSizes.Add(Convert.ToString(x, CultureInfo.InvariantCulture)));
        _loggingChannel.Log(() => $"Read list of instruments from repository.");
        return instrumentSizes;
    }

    /// <summary>
    /// Saves instrument settings
    /// </summary>
    /// <param name="settingsModel">containing all relevant settings</param>
    /// <returns>true if changes have been saved</returns>
    public async Task<bool> SaveInstrumentSettingsAsync(ISettingsModel settingsModel)
    {
        // Starts false and becomes true once a helper stages a change. TrySaveChanges is only
        // called when it is true.
        bool connectionSettingsState = false;
        // The log path goes to the parser repository and is saved at once. It stays saved even if
        // a later step throws or returns false.
        SaveLogPath(settingsModel);
        // Creates the dictionary that the following helpers add changed fields to. The ref
        // argument may set the flag to true.
        var values = SaveSerialNumber(settingsModel, ref connectionSettingsState);
        connectionSettingsState = SaveLocation(settingsModel, connectionSettingsState, values);
        connectionSettingsState = SaveWebCamUrl(settingsModel, connectionSettingsState, values);
        // May throw CommunicationException. By then the log path is saved and connection changes
        // are staged but not persisted. An alias change alone also sets the flag, which triggers
        // TrySaveChanges.
        connectionSettingsState = await SaveAliasAsync(settingsModel, connectionSettingsState, values);
        // If saving connection settings fails, the method returns false and the
        // configuration-management update below is skipped.
        if (connectionSettingsState && !ConnectionSettingsRepository.TrySaveChanges())
        {
            return false;
        }

        _loggingChannel.Log(() => $"Successfully saved connection settings into repository.");

        // Runs whenever both objects exist, even if the serial number did not change, so the
        // InstrumentId is rewritten and saved on every successful save.
        if (ConfigurationManagementRepository.InstrumentId is not null && settingsModel.SerialNumber is not null)
        {
            ConfigurationManagementRepository.InstrumentId.SerialNumber = settingsModel.SerialNumber;

            if (!string.IsNullOrWhiteSpace(settingsModel.InstrumentSize))
            {
                // Parsed with the invariant culture, so "96" becomes 96. Non-numeric text throws
                // FormatException, which is not caught here.
                ConfigurationManagementRepository.InstrumentId.Size = int.Parse(settingsModel.InstrumentSize, CultureInfo.InvariantCulture);
            }

            ConfigurationManagementRepository.SaveChanges();
            _loggingChannel.Log(() => $"Successfully saved configuration management settings into repository.");
        }

        _loggingChannel.Log(() => $"Successfully saved instrument settings into repository.");
        return true;
    }

    /// <summary>
    /// Scans for serial number
    /// </summary>
    /// <param name="path"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    public async Task<string> ScanForSerialNumberAsync(string path, CancellationToken token)
    {
        // The lambda captures this variable and fills it through the parser's out parameter. It is
        // read only after the task has been awaited.
        var serialNumber = "";

        // A cold task is created and then started, so the synchronous parser runs as a scheduled
        // task that the caller can await.
        var task = new Task<bool>(() =>
        {
            try
            {
                var singleRunParser =
                    new SingleRunParser.SingleRunParser(ParserSettingsRepository, _loggingChannelFactory);
                // The task's bool result is never read. The method returns whatever the out
                // parameter holds, whether the parse succeeded or not.
                var result = singleRunParser.SerialNumberParser(path, token, null, new DialogService(), out serialNumber);
                return result;
            }
            catch (Exception)
            {
                // Any exception from creating or running the parser is replaced by
                // InvalidOperationException. The await below rethrows it to the caller.
                _loggingChannel.Log(() => $"Failed scanning of serial number.", Severity.Warning);
                throw new InvalidOperationException($"Failed scanning of serial number.");
            }
        });
        task.Start();
        await task;
        _loggingChannel.Log(() => $"Successfully scanned serial number {serialNumber}.");
        return serialNumber;
    }

    /// <summary>
    /// Disposes instance asynchronously
    /// </summary>
    /// <returns></returns>
    public ValueTask DisposeAsync()
    {
        if (!_isAlreadyDisposed)
        {
            // The flag is set before the client is disposed, so a repeated call returns a
            // completed default ValueTask.
            _isAlreadyDisposed = true;
            return _propertyUpdaterClient.DisposeAsync();
        }

        return default;
    }

    /// <summary>
    /// Initializes serial number values
    /// </summary>
    /// <param name="settingsModel">settings model</param>
    /// <param name="connectionSettingsState">connection settings state</param>
    /// <returns></returns>
    private Dictionary<string, string> SaveSerialNumber(ISettingsModel settingsModel, ref bool connectionSettingsState)
    {
        var values = new Dictionary<string, string>();
        // Only a value that differs from its LastUpdated snapshot is staged. A staged value sets
        // the flag through ref and is recorded under the plain key "SerialNumber".
        if (settingsModel.LastUpdated[ParameterNames.SERIAL_NUMBER] != settingsModel.SerialNumber)
        {
            connectionSettingsState = true;
            ConnectionSettingsRepository.Data.SerialNumber = settingsModel.SerialNumber;
            values.Add("SerialNumber", settingsModel.SerialNumber);
            _loggingChannel.Log(() => $"Successfully initialized serial number to save.");
        }

        return values;
    }

    /// <summary>
    /// Initializes alias values
    /// </summary>
    /// <param name="settingsModel">settings model</param>
    /// <param name="connectionSettingsState">connection settings state</param>
    /// <param name="values"></param>
    /// <returns></returns>
    private async Task<bool> SaveAliasAsync(ISettingsModel settingsModel, bool connectionSettingsState, IDictionary<string, string> values)
    {
        // An unchanged alias leaves the incoming flag as it was. A changed alias needs a running
        // client and is pushed as a ClientProperty stamped with the current UTC time.
        if (settingsModel.LastUpdated[ParameterNames.ALIAS] != settingsModel.Alias)
        {
            try
            {
                if (!await _propertyUpdaterClient.IsServerRunningAsync())
                {
                    _loggingChannel.Log(() => "Unable to save Alias property in the repository! IoT Client is not running.",
                                        Severity.Warning);
                    // This CommunicationException is not caught by the RpcException handler, so it
                    // reaches the caller unchanged.
                    throw new CommunicationException("Unable to save Alias property in the repository! IoT Client is not running, please try later.");
                }

                await _propertyUpdaterClient.UpdatePropertyAsync(new ClientProperty(ClientPropertyType.Alias,
                                                                                    settingsModel.Alias,
                                                                                    DateTime.UtcNow));
                await Task.Delay(WAIT_TIME_IN_MILLISECONDS); // wait for changes to be visible to other processes
                values.Add("Alias", settingsModel.Alias);
            }
            catch (RpcException)
            {
                _loggingChannel.Log(() => "Unable to save Alias property in server repository.", Severity.Warning);
                // A gRPC failure during the running check or the update is mapped to the same
                // CommunicationException the caller already handles.
                throw new CommunicationException("Unable to save Alias property in the repository! IoT Client is not running, please try later.");
            }

            _loggingChannel.Log(() => $"Successfully saved Alias into server repository.");

            // Returns true even though the alias is stored on the server and not in
            // ConnectionSettingsRepository.
            return true;
        }

        return connectionSettingsState;
    }

    /// <summary>
    ///  Initializes location values
    /// </summary>
    /// <param name="settingsModel">settings model</param>
    /// <param name="connectionSettingsState">connection settings state</param>
    /// <param name="values"></param>
    /// <returns></returns>
    private bool SaveLocation(ISettingsModel settingsModel, bool connectionSettingsState, IDictionary<string, string> values)
    {
        // A changed location is written to the repository data but not saved here. Saving waits
        // for TrySaveChanges in SaveInstrumentSettingsAsync.
        if (settingsModel.LastUpdated[ParameterNames.LOCATION] != settingsModel.Location)
        {
            ConnectionSettingsRepository.Data.Location = settingsModel.Location;
            values.Add("Location", settingsModel.Location);
            _loggingChannel.Log(() => $"Successfully initialized location to save in repository.");

            return true;
        }

        return connectionSettingsState;
    }

    /// <summary>
    /// Initializes WebCam Url values
    /// </summary>
    /// <param name="settingsModel">settings model</param>
    /// <param name="connectionSettingsState">connection settings state</param>
    /// <param name="values"></param>
    /// <returns></returns>
    private bool SaveWebCamUrl(ISettingsModel settingsModel, bool connectionSettingsState, IDictionary<string, string> values)
    {
        // Both conditions must hold. For example, with nothing stored the UI shows the
        // placeholder, and leaving it unchanged or re-entering it stores nothing.
        if (settingsModel.LastUpdated[ParameterNames.WEBCAM] != settingsModel.WebCamUrl.OriginalString &&
            settingsModel.WebCamUrl.OriginalString != WEB_CAM_EXAMPLE_URL)
        {
            ConnectionSettingsRepository.Data.WebcamUrl = settingsModel.WebCamUrl.OriginalString;
            values.Add("WebCamUrl", settingsModel.WebCamUrl.OriginalString);
            _loggingChannel.Log(() => $"Successfully initialized WebCam to save into repository.");

            return true;
        }

        return connectionSettingsState;
    }

    /// <summary>
    /// Initializes log path values
    /// </summary>
    /// <param name="settingsModel">settings model</param>
    private void SaveLogPath(ISettingsModel settingsModel)
    {
        if (settingsModel.LastUpdated[ParameterNames.LOGFILE_PATH] != settingsModel.LogFilePath)
        {
            // Unlike the connection fields, the log path is saved straight away rather than
            // staged.
            ParserSettingsRepository.Data.HistoricalLogPath = settingsModel.LogFilePath;
            ParserSettingsRepository.SaveChanges();
            _loggingChannel.Log(() => $"Successfully initialized log path to save into repository.");
        }
    }
}

/*
 * Carries out the configuration tool's top-level actions: registering the instrument, reading the
 * installed software version, starting and stopping the client process, saving every settings area
 * and clearing parser and outbox state. It stores no settings itself. The constructor takes the
 * settings, masking and communication-settings models from the model holder and the clean-up,
 * communication-settings and registration services from the service holder, and each action
 * forwards to one of them and logs the outcome. Registration reads the settings model's current
 * field values, so those should be loaded before RegisterInstrumentAsync runs. Several methods
 * report an expected failure as false or null and wrap other exceptions in
 * InvalidOperationException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Garlario.IoT.Client.CloudConnection.Register.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationTool.Services;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    using ViewModel;

    internal class MainModel : ModelBase, IMainModel
    {
        /// <summary>
        /// File name of the parser status context, joined onto the parser status folder in
        /// DeleteParserStatusContext.
        /// </summary>
        private const string PARSER_STATUS_CONTEXT_FILE_NAME = "ParserStatusContext";
        private readonly IIpService _ipService;
        private readonly IRestarter _restarter;
        private readonly ILoggingChannel _loggingChannel;
        private readonly ICleanUpService _cleanUpService;
        private readonly ISettingsModel _settingsModel;
        private readonly IObfuscationModel _obfuscationModel;
        private readonly ICommunicationSettingsModel _communicationSettingsModel;
        private readonly ICommunicationSettingsService _communicationSettingsService;
        private readonly IInstrumentRegistrationService _instrumentRegistrationService;

        /// <summary>
        /// This class never reads or writes this flag; it only holds the value for callers.
        /// </summary>
        public bool HasAccessRights
        {
            get; set;
        }

        /// <summary>
        /// True when the SSL value in use differs from the custom one now chosen, so the choice has
        /// not yet been applied.
        /// </summary>
        public bool IsSslCertificateChanged
        {
            get
            {
                return _communicationSettingsModel.CurrentSsl != _communicationSettingsModel.CustomSsl;
            }
        }

        /// <summary>
        /// Compares the stored proxy snapshot with a fresh serialization of the current proxy
        /// fields; after SetCurrentProxySettings this reads false until a proxy field changes
        /// again.
        /// </summary>
        public bool IsProxySettingsChanged
        {
            get
            {
                return _communicationSettingsModel.CurrentProxySettings != _communicationSettingsModel.SerializeProxySettings();
            }
        }
        /// <summary>
        /// Takes the models and services out of the holders once, so this model edits the same
        /// settings, masking and communication instances that the holders hand to the rest of the
        /// tool.
        /// </summary>
        public MainModel(ILoggingChannelFactory loggingChannelFactory, IModelHolder modelHolder, IServiceHolder serviceHolder, IIpService ipService, IRestarter restarter) : base(null)
        {
            _restarter = restarter;
            _ipService = ipService;
            _cleanUpService = serviceHolder.CleanUpService;
            _settingsModel = modelHolder.SettingsModel;
            _obfuscationModel = modelHolder.ObfuscationModel;
            _communicationSettingsModel = modelHolder.CommunicationSettingsModel;
            _communicationSettingsService = serviceHolder.CommunicationSettingsService;
            _instrumentRegistrationService = serviceHolder.InstrumentRegistrationService;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(MainModel));
        }

        /// <summary>
        /// Builds a registration request from the settings model and sends it; int.Parse throws on
        /// a null or non-numeric instrument size, and ReadSoftwareVersion can throw, both before
        /// anything is sent.
        /// </summary>
        public async Task<bool> RegisterInstrumentAsync()
        {
            // The offset is taken for the current moment, so daylight saving in effect now is
            // included.
            var timeZoneOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // The "hh\:mm" TimeSpan format drops the sign, so the sign is added in front: an
            // offset of minus five and a half hours gives "-05:30", and a zero offset gives
            // "+00:00".
            var registrationModel = new RegistrationRequestModel()
            {
                HistoricalLogPath = _settingsModel.LogFilePath,
                Size = int.Parse(_settingsModel.SelectedInstrumentSize, CultureInfo.InvariantCulture),
                SerialNo = _settingsModel.SerialNumber,
                Alias = _settingsModel.Alias,
                Location = _settingsModel.Location,
                SwVersion = ReadSoftwareVersion(),
                DeviceType = _settingsModel.InstrumentId.Type,
                TimeZone = $"{(timeZoneOffset < TimeSpan.Zero ? "-" : "+")}{timeZoneOffset.ToString("hh\\:mm", CultureInfo.InvariantCulture)}",
                ApplicationLogPath = _settingsModel.GetApplicationLogPath(_settingsModel.InstrumentId.Type)
            };

            var response = await _instrumentRegistrationService.RegisterInstrumentAsync(registrationModel);

            // A null response from the service counts as a failed registration, the same as an
            // unsuccessful one.
            var isSuccess = response is not null && response.IsSuccessfulRegistered;
            if (isSuccess)
            {
                _loggingChannel.Log(() => $"Successfully registered the instrument for Serial#:{_settingsModel.SerialNumber} & Size:{_settingsModel.SelectedInstrumentSize}.");
            }
            else
            {
                _loggingChannel.Log(() => $"Unable to register the instrument for Serial#:{_settingsModel.SerialNumber} & Size:{_settingsModel.SelectedInstrumentSize}.");
            }
            return isSuccess;
        }

        /// <summary>
        /// Loads the package definition XML from the common application data folder and returns the
        /// root's Version attribute. A missing file is logged and yields null. A missing folder
        /// raises DirectoryNotFoundException, which is not a FileNotFoundException, so it reaches
        /// the general handler and is rethrown as InvalidOperationException like any other load
        /// error.
        /// </summary>
        public string ReadSoftwareVersion()
        {
            try
            {
                // Path.Combine with a leading backslash yields "\Garlario\...", which is appended
                // straight after the folder path. Combining it with the folder path instead would
                // drop the folder, because the second part is rooted.
                var xml = XDocument.Load($"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}{Path.Combine("\\Garlario", "IoT Client", "Configurations", "PackageDefinition.xml")}");
                _loggingChannel.Log(() => "Successfully retrieved software version.");

                // Returns null instead of throwing when the root element or its Version attribute
                // is absent.
                return xml.Root?.Attribute("Version")?.Value;
            }
            catch (FileNotFoundException e)
            {
                _loggingChannel.LogException(() => "Package definition file not found, unable to retrieve software version.", e);
                return null;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Unable to retrieve software version. Cannot load package definition", e);
                throw new InvalidOperationException("Unable to retrieve software version. Cannot load package definition. ", e);
            }
        }

        /// <summary>
        /// Starts the client executable from the 32-bit Program Files folder through the restarter.
        /// If the restarter raises FileNotFoundException the result is false; any other exception
        /// is logged and replaced by InvalidOperationException.
        /// </summary>
        public bool StartIoTClient()
        {
            try
            {
                // The path is built the same way as in ReadSoftwareVersion, with the rooted
                // combined part appended straight after the folder path.
                var path = $"{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)}" +
                                   $"{Path.Combine("\\Garlario", "IoT Client", "ClientApp", "Garlario.IoT.Client.EntryPoint.exe")}";
                _restarter.Start(path);

                _loggingChannel.Log(() => "Successfully started IoT Client.");

                return true;
            }
            catch (FileNotFoundException e)
            {
                _loggingChannel.LogException(() => "EntryPoint.exe file not found, unable to start IoT Client.", e);
                return false;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot start IoT Client", e);
                throw new InvalidOperationException("Cannot start IoT Client");
            }
        }

        /// <summary>
        /// The success message is logged after Stop returns; an exception from the restarter
        /// propagates without being logged here.
        /// </summary>
        public void StopIoTClient()
        {
            _restarter.Stop();

            _loggingChannel.Log(() => "Successfully stopped IoT Client.");

        }

        /// <summary>
        /// Applies the proxy settings now held in the communication settings model through the
        /// service.
        /// </summary>
        public void UseCurrentProxySettings()
        {
            _communicationSettingsService.SetProxySettings(_communicationSettingsModel);

            _loggingChannel.Log(() => "Successfully initialized proxy settings for communication.");
        }

        /// <summary>
        /// Runs the three saves in turn and reports true only if all succeed.
        /// </summary>
        public async Task<bool> SaveConfigurationAsync()
        {
            var isSuccess = true;

            // The &= operator does not short-circuit, so a failed save here does not skip the
            // later saves. For example, false from the settings save still lets the masking and
            // communication saves run, and the result is false. An exception from any save stops
            // the rest.
            isSuccess &= await _settingsModel.SaveInstrumentSettingsAsync();
            isSuccess &= _obfuscationModel.SaveObfuscationConfiguration();
            isSuccess &= _communicationSettingsModel.SaveCommunicationSettings();

            _loggingChannel.Log(() => $"Executed saving of configuration and the save status is {isSuccess}.");

            return isSuccess;
        }

        /// <summary>
        /// Returns false when the IP service reports no connection; any exception from the service
        /// is replaced by InvalidOperationException.
        /// </summary>
        public bool CheckIpConnection()
        {
            try
            {
                if (!_ipService.CheckConnection())
                {
                    _loggingChannel.Log(() => "Unable to communicate and check Ip Connection.");
                    return false;
                }
                _loggingChannel.Log(() => "Successfully communicate and check Ip Connection.");
                return true;
            }
            catch (Exception)
            {
                throw new InvalidOperationException("Unable to communicate and check Ip Connection.");
            }
        }

        /// <summary>
        /// Deletes the parser status context file if it exists. A file that is already absent still
        /// returns true, because the existence check skips the delete. Errors other than
        /// FileNotFoundException are rethrown as InvalidOperationException.
        /// </summary>
        public bool DeleteParserStatusContext()
        {
            try
            {
                var applicationBasePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // Verbatim interpolated string, so the backslashes are taken literally as folder
                // separators under the common application data folder.
                var parserStatusContextPath = $@"{applicationBasePath}\Garlario\DataStore\IoT-Client\IoT.Client.Parser.GenericParser\ParserStatus";

                var parserStatusContext = Path.Combine(parserStatusContextPath, PARSER_STATUS_CONTEXT_FILE_NAME);
                if (File.Exists(parserStatusContext))
                {
                    File.Delete(parserStatusContext);
                    _loggingChannel.Log(() => "Successfully deleted parser status context");
                }
                return true;
            }
            catch (FileNotFoundException e)
            {
                _loggingChannel?.LogException(() => "ParserStatusContext file not found, unable to delete.", e);
                return false;
            }
            catch (Exception e)
            {
                _loggingChannel?.LogException(() => "Unable to delete ParserStatusContext", e);
                throw new InvalidOperationException("Unable to delete ParserStatusContext", e.InnerException);
            }
        }

        /// <summary>
        /// Returns the clean-up service's own result. Only InvalidOperationException is turned into
        /// false; other exceptions propagate.
        /// </summary>
        public bool RemoveConfigurationFileRepository()
        {
            try
            {
                var isSuccess = _cleanUpService.RemoveConfigurationFileRepository();
                _loggingChannel.Log(() => "Successfully removed configuration file repository");
                return isSuccess;
            }
            catch (InvalidOperationException e)
            {
                _loggingChannel?.LogException(() => "Unable to remove configuration file repository", e);
                return false;
            }
        }

        /// <summary>
        /// Same pattern as RemoveConfigurationFileRepository: the clean-up result is passed
        /// through, and InvalidOperationException becomes false.
        /// </summary>
        public bool ResetParserSettingToDefaultValue()
        {
            try
            {
                var isSuccess = _cleanUpService.ResetParserSettingsToDefault();
                _loggingChannel.Log(() => "Successfully rest the parser settings to default values");
                return isSuccess;
            }
            catch (InvalidOperationException e)
            {
                _loggingChannel.LogException(() => "Error resting the parser settings to default values", e);
                return false;
            }
        }

        /// <summary>
        /// Same pattern again for the cloud message outbox repositories.
        /// </summary>
        public bool RemoveCloudMessageOutBoxRepositories()
        {
            try
            {
                var isSuccess = _cleanUpService.RemoveCloudMessageOutBoxRepositories();
                _loggingChannel.Log(() => "Successfully removed cloud message outbox repositories");
                return isSuccess;
            }
            catch (InvalidOperationException e)
            {
                _loggingChannel?.LogException(() => "Can not remove cloud message outbox repositories.", e);
                return false;
            }
        }

        /// <summary>
        /// Stores the current proxy fields as the snapshot that IsProxySettingsChanged compares
        /// against.
        /// </summary>
        public void SetCurrentProxySettings()
        {
            _communicationSettingsModel.CurrentProxySettings = _communicationSettingsModel.SerializeProxySettings();
        }
    }
}

/*
 * Holds the instrument settings edited in the tool and tracks whether they differ from the last
 * loaded or saved state. RetrieveInstrumentSettingsAsync fills the fields from the settings
 * service, records them in LastUpdated and takes a string snapshot with Serialize. IsDataChange
 * compares that snapshot with a fresh one. SaveInstrumentSettingsAsync passes the whole model to
 * the service and, on success, refreshes LastUpdated and the snapshot. Until a retrieve or save
 * has completed, the snapshot is null and IsDataChange returns false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationTool.DataHarvester;
using Garlario.IoT.Client.ConfigurationTool.Services;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    internal class SettingsModel : ModelBase, ISettingsModel
    {
        /// <summary>
        /// Placeholder webcam address used before settings are loaded; it also seeds the webcam
        /// entry in LastUpdated.
        /// </summary>
        private const string WEB_CAM_EXAMPLE_URL = "https://example.com";
        private readonly ISettingsService _settingService;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Last loaded or saved value per parameter name. Only the five keys seeded in the
        /// constructor can change, because UpdateValue ignores any other key.
        /// </summary>
        public Dictionary<string, string> LastUpdated { get; }

        public string LogFilePath { get; set; }
        public string SerialNumber { get; set; }
        public string Alias { get; set; }
        public string Location { get; set; }
        public Uri WebCamUrl { get; set; }
        public string InstrumentSize => SelectedInstrumentSize;
        public IInstrumentId InstrumentId { get; set; }
        public bool IsScanButtonChecked { get; set; }
        public string SelectedInstrumentSize { get; set; }
        /// <summary>
        /// Serial number and size joined without a separator: serial "A12" with size 3 gives
        /// "A123".
        /// </summary>
        public string CurrentSerialNumberAndSize { get; set; }
        /// <summary>
        /// This class neither reads nor writes this flag.
        /// </summary>
        public bool HasChanges { get; set; }
        public string DefaultSerializedValue { get; set; }

        public SettingsModel(ILoggingChannelFactory loggingChannelFactory, ISettingsService settingService) : base(settingService)
        {
            _settingService = settingService;
            LogFilePath = string.Empty;
            SerialNumber = string.Empty;
            Alias = string.Empty;
            Location = string.Empty;
            WebCamUrl = new Uri(WEB_CAM_EXAMPLE_URL);

            LastUpdated = new Dictionary<string, string>
            {
                { ParameterNames.LOGFILE_PATH, string.Empty },
                { ParameterNames.SERIAL_NUMBER, string.Empty },
                { ParameterNames.ALIAS, string.Empty },
                { ParameterNames.LOCATION, string.Empty },
                { ParameterNames.WEBCAM, WEB_CAM_EXAMPLE_URL }
            };

            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SettingsModel));
        }

        public bool IsDataChange()
        {
            // Until a snapshot exists, this reports no change.
            return DefaultSerializedValue != null && DefaultSerializedValue != Serialize();
        }

        /// <summary>
        /// Joins the editable fields in a fixed order with no separators; a null WebCamUrl appends
        /// nothing. InstrumentId and IsScanButtonChecked are left out, so changing only those does
        /// not count as a change.
        /// </summary>
        public string Serialize()
        {
            var sb = new StringBuilder();

            sb.Append(LogFilePath);
            sb.Append(SerialNumber);
            sb.Append(Alias);
            sb.Append(Location);
            sb.Append(WebCamUrl);
            sb.Append(SelectedInstrumentSize);
            _loggingChannel.Log(() => "Successfully serialized instrument settings.");
            return sb.ToString();
        }

        /// <summary>
        /// Reads each field from the service, with the alias fetched asynchronously last, then
        /// records the values and takes the snapshot. WebCamUrl.OriginalString throws if the
        /// service returned a null address.
        /// </summary>
        public async Task<bool> RetrieveInstrumentSettingsAsync()
        {
            LogFilePath = _settingService.RetrieveLogFilePath();
            SerialNumber = _settingService.RetrieveSerialNumber();
            Location = _settingService.RetrieveLocation();
            WebCamUrl = _settingService.RetrieveWebCamUrl();
            InstrumentId = _settingService.RetrieveInstrumentId();
            Alias = await _settingService.RetrieveAliasAsync();

            UpdateValue(ParameterNames.LOGFILE_PATH, LogFilePath);
            UpdateValue(ParameterNames.SERIAL_NUMBER, SerialNumber);
            UpdateValue(ParameterNames.ALIAS, Alias);
            UpdateValue(ParameterNames.LOCATION, Location);
            UpdateValue(ParameterNames.WEBCAM, WebCamUrl.OriginalString);

            // A null InstrumentId leaves the size null and makes CurrentSerialNumberAndSize an
            // empty string, since concatenating two nulls yields "". A size of 3 becomes "3".
            SelectedInstrumentSize = InstrumentId?.Size.ToString(CultureInfo.InvariantCulture);
            CurrentSerialNumberAndSize = InstrumentId?.SerialNumber + InstrumentId?.Size;
            DefaultSerializedValue = Serialize();
            _loggingChannel.Log(() => "Successfully retrieved instrument settings.");
            return true;
        }

        public async Task<bool> SaveInstrumentSettingsAsync()
        {
            // On a failed save nothing is updated, so the earlier snapshot stays and IsDataChange
            // still reports the edits.
            if (!await _settingService.SaveInstrumentSettingsAsync(this))
            {
                return false;
            }

            // DefaultSerializedValue is refreshed after a successful save, so IsDataChange reports
            // no change for the saved state.
            CurrentSerialNumberAndSize = SerialNumber + SelectedInstrumentSize;
            // LastUpdated is brought in line with the values just saved.
            UpdateValue(ParameterNames.LOGFILE_PATH, LogFilePath);
            UpdateValue(ParameterNames.SERIAL_NUMBER, SerialNumber);
            UpdateValue(ParameterNames.ALIAS, Alias);
            UpdateValue(ParameterNames.LOCATION, Location);
            UpdateValue(ParameterNames.WEBCAM, WebCamUrl.OriginalString);
            DefaultSerializedValue = Serialize();
            _loggingChannel.Log(() => "Successfully saved instrument settings status.");
            return true;
        }

        /// <summary>
        /// Each read calls the service again for the list.
        /// </summary>
        public ObservableCollection<string> GetListOfInstrumentSizes => _settingService.RetrieveListOfInstrumentSizes();

        public string GetApplicationLogPath(string platform)
        {
            var applicationLogPath = _settingService.GetApplicationLogPath(platform);
            _loggingChannel.Log(() => "Successfully retrieved application log path form repository " + applicationLogPath + ".");
            return applicationLogPath;
        }

        /// <summary>
        /// An InvalidOperationException from the scan becomes null. A cancellation through the
        /// token raises OperationCanceledException, which is not caught here and propagates.
        /// </summary>
        public async Task<string> ScanForSerialNumberAsync(string path, CancellationToken token)
        {
            try
            {
                var serialNumber = await _settingService.ScanForSerialNumberAsync(path, token);
                _loggingChannel.Log(() => "Successfully scanned the serial number " + serialNumber + ".");
                return serialNumber;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Keys missing from LastUpdated are ignored, and an equal value is left alone.
        /// </summary>
        private void UpdateValue(string key, string value)
        {
            if (!LastUpdated.ContainsKey(key) || LastUpdated[key] == value)
            {
                return;
            }

            LastUpdated[key] = value;
        }
    }
}

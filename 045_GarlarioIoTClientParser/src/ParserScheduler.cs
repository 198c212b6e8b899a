/*
 * Runs the log extraction on a schedule. StartSchedulingRun starts a repeating timer set to
 * ParseIntervalMin and a one-shot timer set to InitialParseDelayMin. Each tick starts a new
 * below-normal thread for TriggerParsing. A lock-guarded flag lets only one run proceed at a time,
 * and ticks that overlap a run log a warning and return. Each run records its start under
 * last_parse, calls the extraction runner, and passes the outcome to the named pipe service and to
 * the service_error key. Dispose stops the repeating timer and disposes the pipe service.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.IoT.Client.Parser.Models;
using Garlario.IoT.Client.PipeService;
using Garlario.MAP.Contracts.Services.Logging;
using Timer = System.Timers.Timer;

namespace Garlario.IoT.Client.Parser
{
    public class ParserScheduler : IDisposable
    {
        /// <summary>
        /// Configuration keys: last_parse receives the start time of every run, and service_error
        /// is cleared on success or set to UnexpectedError on an exception.
        /// </summary>
        private const string LAST_PARSE = "last_parse";
        private const string SERVICE_ERROR = "service_error";
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// This is the repeating timer; it stays null until StartSchedulingRun, which is why Stop
        /// and Dispose check it.
        /// </summary>
        private Timer _timer;
        private readonly object _parsingLock = new object();
        private readonly ILogExtractionRunner _runner;
        private readonly IRestApiClient _restApi;
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;
        /// <summary>
        /// It is read and written only under _parsingLock and is true while a run is in progress.
        /// </summary>
        private bool _isRunning;
        private bool _lastRunFailed;
        private readonly INamedPipeService _namedPipeService;
        private readonly IParserSettingsRepository _parserSettingsRepository;
        private readonly IConfigurationFileRepository _configurationFileRepository;
        private bool _alreadyDisposed;

        public ParserScheduler(ILoggingChannelFactory loggingChannelFactory, IParserSettingsRepository parserSettingsRepository,
                               IConfigurationFileRepository configurationFileRepository,
                               ILogExtractionRunner runner, IRestApiClient restApi, IConnectionSettingsRepository connectionSettingsRepository, INamedPipeService namedPipeService)
        {
            _runner = runner;
            _restApi = restApi;
            _connectionSettingsRepository = connectionSettingsRepository;
            _namedPipeService = namedPipeService;
            _parserSettingsRepository = parserSettingsRepository;
            _configurationFileRepository = configurationFileRepository;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ParserScheduler));
        }

        public void StartSchedulingRun()
        {
            // A ParseIntervalMin of 5 gives 300000 ms; a value of zero or less makes the Interval
            // setter throw ArgumentException. AutoReset defaults to true, so the timer repeats.
            _timer = new Timer
            {
                Interval = TimeSpan.FromMinutes(_parserSettingsRepository.Data.ParseIntervalMin).TotalMilliseconds
            };
            _timer.Elapsed += OnTimerTick;
            _timer.Enabled = true;
            _loggingChannel.Log($"Scheduling started - {DateTime.Now}".ToString,
                                Severity.Info);
            // Without this, the first run would wait one full interval; the one-shot timer brings
            // it forward to the initial delay.
            StartTimerOnce();
        }

        public void StopSchedulingRun()
        {
            // Calling Stop before Start does nothing.
            if (_timer == null)
            {
                return;
            }

            _timer.Enabled = false;
            _loggingChannel.Log("IoT Client stopped".ToString,
                                Severity.Info);
        }

        private void OnTimerTick(object sender, ElapsedEventArgs e)
        {
            // A fresh thread per tick lets the Elapsed handler return at once; runs that overlap
            // are filtered out in TriggerParsing.
            var parsingThread = new Thread(TriggerParsing) { Priority = ThreadPriority.BelowNormal };
            parsingThread.Start();
        }

        private void TriggerParsing()
        {
            lock (_parsingLock)
            {
                // Checking and setting the flag under one lock stops two threads from both
                // starting a run. The lock is released during the run itself, so later ticks can
                // see the flag and leave.
                if (_isRunning)
                {
                    _loggingChannel.Log("Parser not started because it is already running.".ToString,
                                        Severity.Warning);
                    return;
                }

                _isRunning = true;
            }

            try
            {
                // The flags are reset first so the reported status describes only this run.
                _lastRunFailed = false;
                _namedPipeService.RunFailed = false;
                // DateTime.Now is local time, and T and Z are copied into the result as literal
                // characters, so the stamp is not converted to UTC.
                _configurationFileRepository.AddOrUpdateKeyValuePair(LAST_PARSE, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssZ"));
                _loggingChannel.Log($"Run with config - {DateTime.Now}".ToString,
                    Severity.Info);
                // The runner's return value is treated as the failure flag, where true means the
                // run failed.
                _lastRunFailed = _runner.RunWithConfig();
                _namedPipeService.RunFailed = _lastRunFailed;
                _loggingChannel.Log($"Run failed: {_lastRunFailed}".ToString,
                    Severity.Info);
                // A reported failure leaves service_error as it was; only a successful run clears
                // it.
                if (_lastRunFailed != true) {
                    _namedPipeService.RunFailed = false;
                    _configurationFileRepository.AddOrUpdateKeyValuePair(SERVICE_ERROR, string.Empty);
                }
            }
            catch (Exception ex)
            {
                _loggingChannel.Log("Before - AddOrUpdateKeyValuePair : ConfigurationTool_ServiceErrors = UnexpectedError".ToString,
                    Severity.Error);
                _loggingChannel.LogException("Error during run.".ToString,
                                             ex);
                _lastRunFailed = true;
                _namedPipeService.RunFailed = true;
                _configurationFileRepository.AddOrUpdateKeyValuePair(SERVICE_ERROR, _configurationFileRepository.UnexpectedError);
                _loggingChannel.Log("After - AddOrUpdateKeyValuePair : ConfigurationTool_ServiceErrors = UnexpectedError".ToString,
                    Severity.Info);
            }
            finally
            {
                // The flag is reset in finally, so an exception cannot block all later runs.
                lock (_parsingLock)
                {
                    _isRunning = false;
                }
            }
        }

        private void StartTimerOnce()
        {
            // If InitialParseDelayMin is zero or less, Interval is never set and keeps its 100 ms
            // default, so the first run starts almost at once.
            var initialDelayInMillis = TimeSpan.FromMinutes(_parserSettingsRepository.Data.InitialParseDelayMin).TotalMilliseconds;
            var timer = new Timer();
            if (initialDelayInMillis > 0d)
            {
                timer.Interval = initialDelayInMillis;
            }
            timer.Elapsed += OnTimerOnceTick;
            timer.Enabled = true;
        }

        /// <summary>
        /// The sender is the one-shot timer; because AutoReset is true, it would keep firing if it
        /// were not disposed after its first tick.
        /// </summary>
        private void OnTimerOnceTick(object sender, EventArgs e)
        {
            OnTimerTick(null, null);
            ((Timer)sender).Dispose();
        }

        private bool IsIntrospectUser()
        {
            var serviceScheme = ((IServiceInfo)_connectionSettingsRepository.Data).ServiceScheme;
            var hostname = ((IServiceInfo)_connectionSettingsRepository.Data).GetHostname();
            var urlPostGet = _connectionSettingsRepository.Data.UrlPostGet;

            var sb = new StringBuilder();
            sb.Append(serviceScheme).Append("://").Append(hostname).Append("/")
                .Append(urlPostGet.Replace("&lt;Instrument GUID&gt;", _connectionSettingsRepository.Data.Guid));

            var uri = new Uri(sb.ToString());

            var parameters =
                new System.Collections.Generic.Dictionary<string, string> { { "appKey", _connectionSettingsRepository.Data.AppKey } };

            try
            {
                return JsonConvert
                    .DeserializeObject<UserTypeModel>(
                        _restApi.HttpPost(uri,
                            "{\"propertyNames\":{\"dataShape\":{\"fieldDefinitions\":{\"name\":{\"name\":\"name\",\"aspects\":{\"isPrimaryKey\":true},\"description\":\"Entity name\",\"baseType\":\"STRING\",\"ordinal\":0},\"description\":{\"name\":\"description\",\"aspects\":{},\"description\":\"Entity description\",\"baseType\":\"STRING\",\"ordinal\":0}}},\"rows\":[{\"name\":\"RegistrationType\"}]}}",
                            parameters)).rows
                    .Any(d => d.RegistrationType == "Introspect");
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot get UserType from service", e);
                return false;
            }
        }

        /// <summary>
        /// The one-shot timer is not kept in a field; it disposes itself after firing and is not
        /// touched here.
        /// </summary>
        public void Dispose()
        {
            if (_alreadyDisposed)
            {
                return;
            }

            _alreadyDisposed = true;

            _timer?.Dispose();
            ((IDisposable)_namedPipeService)?.Dispose();
        }
    }
}

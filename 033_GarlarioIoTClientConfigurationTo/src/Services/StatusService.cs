/*
 * Builds the status dictionary the UI displays from the configuration file contents plus
 * connection and parser settings. RetrieveStatus reads the last-parse, parse-error and
 * service-error entries. Each is stored under its key with underscores replaced by spaces, and an
 * empty string is used when an entry is missing or unreadable. Next, a next-parse time is derived
 * from the last parse plus the parse interval, and the serial number is added.
 */
using System.Globalization;

using Garlario.IoT.Client.ConfigurationTool.Converter;
using Garlario.IoT.Client.ConfigurationTool.DataHarvester;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Services;

/// <summary>
/// Stores all instrument status values from UI to repository
/// and reads settings parameters from the repository
/// </summary>
internal class StatusService : ServiceBase, IStatusService
{
    /// <summary>
    /// Raw keys in the configuration content. After replacing underscores, "last_parse" is stored
    /// as "last parse".
    /// </summary>
    private const string LAST_PARSE = "last_parse";
    private const string PARSE_ERRORS = "parse_errors";
    private const string SERVICE_ERROR = "service_error";

    private readonly ILoggingChannel _loggingChannel;

    /// <summary>
    /// Instantiate this class with injected repository
    /// </summary>
    public StatusService(ILoggingChannelFactory loggingChannelFactory, IRepositoryHolder repository)
        : base(repository)
    {
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(StatusService));
    }

    /// <summary>
    /// Retrieves status
    /// </summary>
    /// <returns></returns>
    public IDictionary<string, string> RetrieveStatus()
    {
        IDictionary<string, string> resultList = new Dictionary<string, string>();
        var parameters = new[] { LAST_PARSE, PARSE_ERRORS, SERVICE_ERROR };

        var content = ConfigurationFileRepository.Get();

        foreach (var parameter in parameters)
        {
            try
            {
                var parameterValue = ProcessParameterValue(parameter, content);
                // Both the success path and the catch write one entry per parameter, so all three
                // keys are always present.
                resultList[parameter.Replace("_", " ")] = parameterValue;
            }
            catch (InvalidOperationException)
            {
                resultList.Add(parameter.Replace("_", " "), string.Empty);
            }
        }

        resultList = ProcessNextParseValue(resultList);
        resultList.Add(ParameterNames.SERIAL_NUMBER, ConnectionSettingsRepository.Data.SerialNumber);

        _loggingChannel.Log(() => $"Successfully retrieved status from repository.");
        return resultList;
    }

    /// <summary>
    /// Processes last parse binding value
    /// </summary>
    /// <param name="parameter">parameter name</param>
    /// <param name="content"></param>
    /// <returns></returns>
    private static string ProcessParameterValue(string parameter, IDictionary<string, string> content)
    {
        try
        {
            // A missing key or a failed date conversion is turned into InvalidOperationException,
            // which RetrieveStatus catches and stores as an empty string.
            var resultValue = content[parameter].ToString(CultureInfo.InvariantCulture);
            if (parameter == LAST_PARSE)
            {
                // The ISO timestamp is replaced by its short display form, and that form is what
                // ProcessNextParseValue later parses again.
                resultValue = DateTimeFormatter.ConvertDateTimeToSmallString(DateTimeFormatter.ConvertISOStringToDateTime(resultValue));
            }

            return resultValue;
        }
        catch (Exception)
        {
            throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Processes next parse binding value
    /// </summary>
    ///<param name="values">The content</param>
    /// <returns></returns>
    private IDictionary<string, string> ProcessNextParseValue(IDictionary<string, string> values)
    {
        // Parsing happens inside the try. If it fails, for example because the last parse is an
        // empty string, the failure is logged and the dictionary is returned without a next-parse
        // entry.
        var lastParse = values[ParameterNames.LAST_PARSE];
        try
        {
            var nextParse = CalculateNextParseValue(lastParse);
            values.Add(ParameterNames.NEXT_PARSE, DateTimeFormatter.ConvertDateTimeToSmallString(nextParse));
            _loggingChannel.Log(() => $"Successfully processed next parse value.");
            return values;
        }
        catch (InvalidOperationException ex)
        {
            _loggingChannel.LogException(() => $"Unable to process next parse value.", ex);
            return values;
        }
    }

    /// <summary>
    /// Calculates next parser value
    /// </summary>
    /// <param name="lastParse">last date time of the parser</param>
    /// <returns>next parser time</returns>
    private DateTime CalculateNextParseValue(string lastParse)
    {
        try
        {
            // The parse interval in minutes comes from the parser settings repository.
            var result = ParserSettingsRepository.Data.ParseIntervalMin;
            // TimeSpan(days, hours, minutes, seconds): an interval of 30 gives 30 minutes, so a
            // last parse at 10:00 yields 10:30.
            TimeSpan parserTimeInMinutes = new TimeSpan(0, 0, result, 0);
            // A null provider means the current culture is used. RoundtripKind keeps any UTC or
            // local marker found in the string.
            DateTime date = DateTime.Parse(lastParse, null, System.Globalization.DateTimeStyles.RoundtripKind);
            return date.Add(parserTimeInMinutes);
        }
        catch (Exception)
        {
            throw new InvalidOperationException();
        }
    }
}

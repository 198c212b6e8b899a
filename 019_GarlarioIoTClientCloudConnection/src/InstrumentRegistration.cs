/*
 * Registers an instrument with a cloud service over HTTP and, after a successful reply, stores the
 * submitted details in three settings stores. RegisterAsync builds the endpoint from connection
 * settings, posts device type, serial number and size as JSON with the caller's token, then reads
 * the reply body as text. A non-success status raises HttpRequestException carrying the body, and
 * a null reply or one not flagged as registered raises ArgumentException. SaveRegistrationInfo
 * runs only after both checks pass, so a failed call leaves stored settings untouched. Small JSON
 * models for lab and user-type rows are also defined here.
 */
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.Register.Contracts;
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.Register;

public class InstrumentRegistration: IInstrumentRegistration
{
  private readonly IRestApiClient                  _restApiClient;
  private readonly IConnectionSettingsRepository   _connectionSettingsRepository;
  private readonly IConfigurationManagementRepository _configurationManagementRepository;
  private readonly IParserSettingsRepository       _parserSettingsRepository;
  private readonly ILoggingChannel                 _loggingChannel;

  public InstrumentRegistration(IRestApiClient                  restApiClient,
                                IConnectionSettingsRepository   connectionSettingsRepository,
                                IConfigurationManagementRepository configurationManagementRepository,
                                IParserSettingsRepository       parserSettingsRepository,
                                ILoggingChannelFactory          loggingChannelFactory)
  {
    _restApiClient                     = restApiClient;
    _connectionSettingsRepository      = connectionSettingsRepository;
    _configurationManagementRepository = configurationManagementRepository;
    _parserSettingsRepository          = parserSettingsRepository;
    _loggingChannel                    = loggingChannelFactory.CreateChannel(typeof(InstrumentRegistration));
  }

  public async Task<RegistrationResponseModel> RegisterAsync(string token, RegistrationRequestModel request)
  {
    // A null request returns an empty response model without any HTTP call or any saving.
    if (request == null) return new RegistrationResponseModel();

    var postInstrumentServiceScheme = _connectionSettingsRepository.Data.ServiceScheme;
    var postHostname = _connectionSettingsRepository.Data.GetHostname();
    var postRegisterInstrumentServiceUri = _connectionSettingsRepository.Data.RegisterInstrumentServiceUri;
    var uri  = new Uri($"{postInstrumentServiceScheme}://{postHostname}/{postRegisterInstrumentServiceUri}");
    // The lowercase anonymous property names become the JSON field names. Only these three values
    // are sent, while alias, location, log paths and custom SSL are kept locally only.
    var requestModel = new
    {
      deviceType = request?.DeviceType,
      serialNo   = request?.SerialNo,
      size       = request?.Size
    };
    var jsonConent = System.Text.Json.JsonSerializer.Serialize(requestModel);
    var httpRequestResult = await _restApiClient.HttpPostAsync(uri, token, jsonConent);
    // The body is read before the status check so it can become the exception message on failure.
    var responseBody = await httpRequestResult.Content.ReadAsStringAsync();
     
    if(!httpRequestResult.IsSuccessStatusCode)
      // net48 has no StatusCode on HttpRequestException, so the status travels in Data.
      throw new  System.Net.Http.HttpRequestException(responseBody) { Data = { ["StatusCode"] = httpRequestResult.StatusCode } };

    // Case-insensitive matching lets camelCase reply fields bind to the model's PascalCase
    // properties.
    var responseModel = System.Text.Json.JsonSerializer.Deserialize<RegistrationResponseModel>(responseBody, new System.Text.Json.JsonSerializerOptions()
                                                                                                              {
                                                                                                                PropertyNameCaseInsensitive = true
                                                                                                              });

    if (responseModel is null || !responseModel.IsSuccessfulRegistered)
      throw new ArgumentException("Instrument registration response is either null or empty string");
    
    //save the instrument information
    SaveRegistrationInfo(request, responseModel);

    return responseModel;
  }

  /// <summary>
  /// Writes parser, connection and configuration-management settings in that order, each saved on
  /// its own, so a failure partway leaves the earlier stores already saved. The connection string
  /// comes from the reply, and all other values come from the request.
  /// </summary>
  private void SaveRegistrationInfo(RegistrationRequestModel request, RegistrationResponseModel response)
  {
    //parser info
    _parserSettingsRepository.Data.HistoricalLogPath = request.HistoricalLogPath;
    _parserSettingsRepository.Data.ApplicationLogPath = request.ApplicationLogPath;
    _parserSettingsRepository.Data.DeviceType = request.DeviceType;
    _parserSettingsRepository.SaveChanges();

    //connection info
    _connectionSettingsRepository.Data.SerialNumber = request.SerialNo;
    _connectionSettingsRepository.Data.Alias = request.Alias;
    _connectionSettingsRepository.Data.Location = request.Location;
    // AppKey and Guid are cleared so values from an earlier registration are not kept next to the
    // new connection string.
    _connectionSettingsRepository.Data.AppKey = null;
    _connectionSettingsRepository.Data.Guid = null;
    _connectionSettingsRepository.Data.OrgManagementInstrumentConnectionString = response.ConnectionString;
    _connectionSettingsRepository.Data.CustomSsl = request.CustomSsl;
    _connectionSettingsRepository.TrySaveChanges(10);
       
    // ConfigurationManagement Info
    _configurationManagementRepository.InstrumentId.SerialNumber = request.SerialNo;
    _configurationManagementRepository.InstrumentId.Size = request.Size;
    _configurationManagementRepository.InstrumentId.Type = request.DeviceType;
    _configurationManagementRepository.SaveChanges();
  }
}

/// <summary>
/// Newtonsoft attributes map the JSON field "string" to name, and in LabResponseModel "rows" to
/// labs.
/// </summary>
internal class Lab
{
  [JsonProperty("string")]
  public string name { get; set; }
}

internal class LabResponseModel
{
  [JsonProperty("rows")]
  public List<Lab> labs { get; set; }
}

/// <summary>
/// Has no attributes, so Rows and Result bind by property name under whichever serializer reads it.
/// </summary>
public class UserType
{
  public UserTypeRow[] Rows { get; set; }
}

public class UserTypeRow
{
  public string Result { get; set; }
}

using System.Net;
using System.Text;

using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationTool.Exceptions;
using Garlario.IoT.Client.Parser.Contracts;

namespace Garlario.IoT.Client.ConfigurationTool.Services;

/// <summary>
/// A base class for all services that provides access to all needed repositories used by the services
/// </summary>
internal class ServiceBase
{
    /// <summary>
    /// Provides device settings repository
    /// </summary>
    protected IParserSettingsRepository ParserSettingsRepository => _repositoryHolder.ParserSettingsRepository;

    /// <summary>
    /// Provides config file repository
    /// </summary>
    protected IConfigurationFileRepository ConfigurationFileRepository => _repositoryHolder.ConfigurationFileRepository;

    /// <summary>
    /// Provides setup configuration repository
    /// </summary>
    protected ISetupConfigurationRepository SetupConfigurationRepository => _repositoryHolder.SetupConfigurationRepository;

    /// <summary>
    /// Provides connection settings repository
    /// </summary>
    protected IConnectionSettingsRepository ConnectionSettingsRepository => _repositoryHolder.ConnectionSettingsRepository;

    /// <summary>
    /// Provides configuration management repository
    /// </summary>
    protected IConfigurationManagementRepository ConfigurationManagementRepository => _repositoryHolder.ConfigurationManagementRepository;

    /// <summary>
    /// Provides obfuscation configuration repository
    /// </summary>
    protected IObfuscationConfigurationRepository ObfuscationConfigurationRepository => _repositoryHolder.ObfuscationConfigurationRepository;

    /// <summary>
    /// Every repository property reads through this holder on each access, so the holder decides
    /// which instances the services see.
    /// </summary>
    private readonly IRepositoryHolder _repositoryHolder;

    /// <summary>
    ///     Instantiate this class with injected repository
    /// </summary>
    /// <param name="repository"></param>
    protected ServiceBase(IRepositoryHolder repository)
    {
        _repositoryHolder = repository;
    }

    /// <summary>
    /// Retrieves DeviceType
    /// </summary>
    /// <returns></returns>
    public string RetrieveDeviceType() => ParserSettingsRepository.Data.DeviceType;

    /// <summary>
    /// Processes the give HTTP exception and returns CommunicationException
    /// </summary>
    /// <param name="exception">HTTP exception</param>
    /// <returns>CommunicationException</returns>
    protected static CommunicationException ProcessHttpException(HttpRequestException exception)
    {
        // Default guidance shown for any registration failure that is not one of the recognised
        // bad request codes.
        var messageContent = new StringBuilder()
                            .Append("Encountered an issue while registering the instrument.")
                            .Append("\n\n")
                            .Append("Please verify the following:")
                            .Append('\n')
                            .Append("  - The system has internet connectivity.")
                            .Append('\n')
                            .Append("  - The Auth0 options file is configured correctly.")
                            .Append('\n')
                            .Append("  - The proxy settings are configured properly.")
                            .Append('\n')
                            .Append("  - The Org Management is functioning as expected.");

        // Only a 400 response is inspected for application error codes; other status codes keep
        // the generic guidance.
        if (exception.Data["StatusCode"] is HttpStatusCode.BadRequest)
        {
            // Matches the raw JSON fragment in the exception message, so spacing changes in the
            // server response would stop the match.
            if (exception.Message.IndexOf("\"applicationErrorCode\":2", StringComparison.OrdinalIgnoreCase) >= 0)
                messageContent = new StringBuilder("This serial number is already registered with different organization. ")
                                       .Append
                                       ("To register this serial number, it needs to be unregistered from the previous organization.");

            // "applicationErrorCode":1 is also a prefix of codes such as 10 or 12, so those would
            // match this check too; as the later check, it replaces any message set above.
            if (exception.Message.IndexOf("\"applicationErrorCode\":1", StringComparison.OrdinalIgnoreCase) >= 0)
                messageContent = new StringBuilder("The selected platform is not compatible with instrument registration. ")
                                       .Append("Please choose a valid platform for instrument registration.");
        }

        // Callers always receive this exception type with the fixed title, whatever the HTTP
        // status was.
        return new CommunicationException("Instrument Registration Failed", messageContent.ToString());
    }
}

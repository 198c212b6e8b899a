/*
 * Service contract for three clean-up operations, each returning a bool success flag.
 */
namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    public interface ICleanUpService : IService
    {
        bool ResetParserSettingsToDefault();
        bool RemoveConfigurationFileRepository();
        bool RemoveCloudMessageOutBoxRepositories();
    }
}

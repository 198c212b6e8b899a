/*
 * Contract for the tool's top-level actions: starting and stopping the client, registering the
 * instrument, saving the configuration, checking connectivity and clearing stored state. Most
 * operations return a bool success flag, while registration and saving run asynchronously.
 */
using System.Threading.Tasks;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    public interface IMainModel : IModel
    {
        bool HasAccessRights { get; set; }
        bool IsSslCertificateChanged { get; }
        bool IsProxySettingsChanged { get; }
        void UseCurrentProxySettings();
        bool StartIoTClient();
        void StopIoTClient();
        Task<bool> RegisterInstrumentAsync();
        string ReadSoftwareVersion();
        Task<bool> SaveConfigurationAsync();
        bool CheckIpConnection();
        bool DeleteParserStatusContext();
        bool RemoveConfigurationFileRepository();
        bool RemoveCloudMessageOutBoxRepositories();
        bool ResetParserSettingToDefaultValue();
        void SetCurrentProxySettings();
    }
}

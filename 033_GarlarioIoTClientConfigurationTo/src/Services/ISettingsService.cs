/*
 * Service contract behind the settings model. It retrieves each instrument setting, saves a whole
 * ISettingsModel asynchronously, and scans a path for a serial number with cancellation support.
 * Because it extends IAsyncDisposable, whoever holds it should dispose it through DisposeAsync
 * when finished.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.ConfigurationTool.Model;

namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    public interface ISettingsService : IService, IAsyncDisposable
    {
        string RetrieveLogFilePath();
        string RetrieveSerialNumber();
        Task<string> RetrieveAliasAsync();
        string RetrieveLocation();
        Uri RetrieveWebCamUrl();
        Task<bool> SaveInstrumentSettingsAsync(ISettingsModel settingsModel);
        ObservableCollection<string> RetrieveListOfInstrumentSizes();
        IInstrumentId RetrieveInstrumentId();
        string GetApplicationLogPath(string platform);
        Task<string> ScanForSerialNumberAsync(string path, CancellationToken token);
    }
}

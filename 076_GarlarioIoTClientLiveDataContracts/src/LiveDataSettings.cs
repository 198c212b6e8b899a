using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.LiveData.Contracts
{
    /// <summary>
    /// Live data settings taken from the stored connection settings; the instrument id is the
    /// instrument's serial number.
    /// </summary>
    internal class LiveDataSettings : ILiveDataSettings
    {
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;

        public LiveDataSettings(IConnectionSettingsRepository connectionSettingsRepository)
        {
            _connectionSettingsRepository = connectionSettingsRepository;
        }

        public string InstrumentId => _connectionSettingsRepository.Data.SerialNumber;

        public string ControllingApplication => _connectionSettingsRepository.Data.ControllingApplication;

        public string Alias => _connectionSettingsRepository.Data.Alias;

        public string WebcamUrl => _connectionSettingsRepository.Data.WebcamUrl;
    }
}

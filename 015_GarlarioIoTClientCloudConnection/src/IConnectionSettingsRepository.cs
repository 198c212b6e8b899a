/*
 * Holds connection settings; saving and loading report success as a boolean and take a retry
 * count.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IConnectionSettingsRepository
    {
        IConnectionSettings Data { get; set; }

        bool TrySaveChanges(int retries = 1);

        bool TrySetDataFromDataStore(int retries);
    }
}

/*
 * Exposes zip settings read-only, because Data has no setter.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IZipFileSettingsRepository
    {
        IZipFileSettings Data { get; }
    }
}

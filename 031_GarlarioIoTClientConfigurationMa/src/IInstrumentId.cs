/*
 * Contract for an instrument identity made of type, serial number and size.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface IInstrumentId
    {
        string Type { get; set; }
        string SerialNumber { get; set; }
        int Size { get; set; }
    }
}

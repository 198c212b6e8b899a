/*
 * Pairs one module's properties, typed Properties1, with the channels it holds.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Models.InstrumentDataResponse
{
    public class HardwareModule
    {
        public Properties1 Properties { get; set; }
        public Channel[] Channels { get; set; }
    }
}

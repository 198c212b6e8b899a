/*
 * Describes one channel of a hardware module, with every value, including syringe size and system
 * volume, kept as a string.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Models.InstrumentDataResponse
{
    public class Channel
    {
        public string Name { get; set; }
        public string SerialNumberDiluter { get; set; }
        public string TipType { get; set; }
        public string SyringeSize { get; set; }
        public string SystemVolume { get; set; }
    }
}

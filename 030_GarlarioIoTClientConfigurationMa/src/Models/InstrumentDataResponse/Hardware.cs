/*
 * Groups instrument-level properties, the array of hardware modules and the audit record of the
 * hardware.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Models.InstrumentDataResponse
{
    public class Hardware
    {
        public Properties Properties { get; set; }
        public HardwareModule[] Modules { get; set; }
        public Audit Audit { get; set; }
    }
}

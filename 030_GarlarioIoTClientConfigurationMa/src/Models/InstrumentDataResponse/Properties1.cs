/*
 * Module-level properties for HardwareModule: name, category, module number, arm serial number,
 * FcaType and HasLowerDiTiEject, all kept as strings.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Models.InstrumentDataResponse
{
    public class Properties1
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string ModuleNumber { get; set; }
        public string SerialNumberArm { get; set; }
        public string FcaType { get; set; }
        public string HasLowerDiTiEject { get; set; }
    }
}

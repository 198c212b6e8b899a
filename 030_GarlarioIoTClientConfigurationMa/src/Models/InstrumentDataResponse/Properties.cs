/*
 * Holds instrument-level flags for cabinet door sensors, door locks and a HEPA hood, each typed as
 * string rather than bool, so the stored text is what was received.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Models.InstrumentDataResponse
{
    public class Properties
    {
        public string HasDoorSensorsOnCabinetDoor2 { get; set; }
        public string HasDoorSensorsOnCabinetDoor3 { get; set; }
        public string HasHepaHood { get; set; }
        public string HasDoorLocksOnCabinetDoor2 { get; set; }
        public string HasDoorSensorsOnCabinetDoor4 { get; set; }
    }
}

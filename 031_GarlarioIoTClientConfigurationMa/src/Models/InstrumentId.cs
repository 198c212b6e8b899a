/*
 * Plain instrument identity model whose text form joins its three fields.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Contracts.Models
{
    public class InstrumentId : IInstrumentId
    {
        public string Type { get; set; }
        public string SerialNumber { get; set; }
        public int Size { get; set; }

        public override string ToString()
        {
            // Joins as Type~SerialNumber.Size, so type X, serial 123 and size 4 give X~123.4;
            // SoftwareInfo.GetUniqueId uses a dash before Size instead.
            return $"{Type}~{SerialNumber}.{Size}";
        }
    }
}

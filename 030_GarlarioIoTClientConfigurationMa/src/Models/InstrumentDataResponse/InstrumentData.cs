/*
 * Root of the instrument data model: a record id, an InstrumentId from the contracts, the hardware
 * tree and an array of software packages.
 */
using Garlario.IoT.Client.ConfigurationManagement.Contracts.Models;

namespace Garlario.IoT.Client.ConfigurationManagement.Models.InstrumentDataResponse
{
    public class InstrumentData
    {
        public string Id { get; set; }
        public InstrumentId InstrumentId { get; set; }
        public Hardware Hardware { get; set; }
        public Software[] Softwares { get; set; }
    }
}

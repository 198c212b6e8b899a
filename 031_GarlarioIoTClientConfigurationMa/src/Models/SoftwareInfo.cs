/*
 * Pairs an instrument identity with its package list and builds an id from the identity alone.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts.Models
{
    public class SoftwareInfo : ISoftwareInfo
    {
        public IInstrumentId InstrumentId { get; set; }
        public List<ISoftwarePackage> SoftwarePackages { get; set; }

        public string GetUniqueId()
        {
            // InstrumentId must be set first or this throws; type A, serial 7 and size 2 give
            // A~7-2.
            return $"{InstrumentId.Type}~{InstrumentId.SerialNumber}-{InstrumentId.Size}";
        }
    }
}

/*
 * Contract pairing an instrument identity with its software packages, plus a method that returns a
 * unique id string.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface ISoftwareInfo
    {
        IInstrumentId InstrumentId { get; set; }
        List<ISoftwarePackage> SoftwarePackages { get; set; }
        string GetUniqueId();
    }
}

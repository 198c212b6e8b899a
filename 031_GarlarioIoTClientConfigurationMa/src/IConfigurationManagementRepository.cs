/*
 * Contract for a store of the software package list, instrument identity, software info and
 * previously sent items, with SaveChanges to commit them.
 */
using System.Collections.Generic;
using Garlario.IoT.Client.ConfigurationManagement.Contracts.Models;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface IConfigurationManagementRepository
    {
        List<ISoftwarePackage> Data { get; set; }
        IInstrumentId InstrumentId { get; set; }
        void SaveChanges();
        string PreviousSentItems { get; set; }
        ISoftwareInfo SoftwareInfo { get; set; }
    }
}

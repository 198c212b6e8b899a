/*
 * Contract for finding drivers and attaching them to given software packages.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface IDriverManager
    {
        void FindAndAttachDrivers(List<ISoftwarePackage> packages);
    }
}

/*
 * Contract that maps a product code to an optional upgrade code Guid.
 */
using System;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface IRegistryHelper
    {
        Guid? GetUpgradeCode(string productCode);
    }
}

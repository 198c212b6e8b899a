/*
 * Abstracts a disposable registry key: opens subkeys as further wrappers, lists names and reads
 * values.
 */
using System;

namespace Garlario.IoT.Client.Common.Contracts
{
    public interface IRegistryKeyWrapper : IDisposable
    {
        IRegistryKeyWrapper OpenSubKey(string subKey);

        string[] GetSubKeyNames();

        string[] GetValueNames();

        object GetValue(string name);
    }
}

/*
 * Gives read access to the HKEY_LOCAL_MACHINE root through IRegistryKeyWrapper. Names and values
 * are read straight from the root key. Subkeys opened from it come back as RegistryKeyWrapper
 * instances, or as null when missing.
 */
using System;
using Microsoft.Win32;
using Garlario.IoT.Client.Common.Contracts;

namespace Garlario.IoT.Client.Common.RegistryWrapper;

internal class LocalMachineRegistryKeyWrapper : IRegistryKeyWrapper
{ 
    private readonly RegistryKey _localMachineRegistry = Registry.LocalMachine;
    private bool _alreadyDisposed;

    public IRegistryKeyWrapper OpenSubKey(string subKey)
    {
        return _localMachineRegistry.OpenSubKey(subKey) is RegistryKey key ? new RegistryKeyWrapper(key) : null;
    }

    public string[] GetSubKeyNames()
    {
        return _localMachineRegistry.GetSubKeyNames();
    }

    public string[] GetValueNames()
    {
        return _localMachineRegistry.GetValueNames();
    }

    public object? GetValue(string name)
    {
        return _localMachineRegistry.GetValue(name);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Cleanup runs only on the Dispose() path, never with disposing false, and only once. The flag
    /// makes repeated Dispose calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing) return;

        if (_alreadyDisposed) return;

        _alreadyDisposed = true;

        _localMachineRegistry.Dispose();
    }
}

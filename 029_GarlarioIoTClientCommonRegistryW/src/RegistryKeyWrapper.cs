/*
 * Wraps one open RegistryKey behind IRegistryKeyWrapper and passes name and value reads straight
 * to it. Each opened subkey is wrapped in a new instance. The wrapper owns the key it is given and
 * closes it on disposal.
 */
using System;
using Microsoft.Win32;
using Garlario.IoT.Client.Common.Contracts;

namespace Garlario.IoT.Client.Common.RegistryWrapper;

internal class RegistryKeyWrapper : IRegistryKeyWrapper
{
    private readonly RegistryKey _currentRealKey;
    private bool _alreadyDisposed;

    internal RegistryKeyWrapper(RegistryKey currentRealKey)
    {
        _currentRealKey = currentRealKey;
    }

    public IRegistryKeyWrapper OpenSubKey(string subKey)
    {
        // Each call opens a new handle. The caller disposes the returned wrapper separately from
        // this one. A missing subkey gives null, as RegistryKey.OpenSubKey does.
        return _currentRealKey.OpenSubKey(subKey) is RegistryKey key ? new RegistryKeyWrapper(key) : null;
    }

    public string[] GetSubKeyNames()
    {
        return _currentRealKey.GetSubKeyNames();
    }

    public string[] GetValueNames()
    {
        return _currentRealKey.GetValueNames();
    }

    public object? GetValue(string name)
    {
        return _currentRealKey.GetValue(name);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Cleanup runs only on the Dispose() path and only once, since the flag turns later calls into
    /// no-ops. The null-conditional skips disposal when the wrapper was built with a null key.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing) return;

        if (_alreadyDisposed) return;

        _alreadyDisposed = true;

        _currentRealKey?.Dispose();
    }
}

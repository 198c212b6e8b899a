/*
 * Async contract for checking that the server runs and for reading and updating client properties,
 * keyed by ClientPropertyType.
 */
using System;
using System.Threading.Tasks;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.Contracts.Settings
{
    /// <summary>
    /// Alias is the only member, so it is the only type callers can pass.
    /// </summary>
    public enum ClientPropertyType
    {
        Alias
    }

    public interface IClientSettings : IAsyncDisposable
    { 
        Task<bool> IsServerRunningAsync();

        Task<ClientProperty> UpdatePropertyAsync([NotNull] ClientProperty property);

        Task<ClientProperty> GetPropertyAsync([NotNull] ClientPropertyType type);
    }
} 

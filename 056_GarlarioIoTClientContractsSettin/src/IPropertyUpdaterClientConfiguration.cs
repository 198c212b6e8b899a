/*
 * Holds the server address for a property-updating client.
 */
using System;

namespace Garlario.IoTClient.Contracts.Settings
{
    public interface IPropertyUpdaterClientConfiguration
    {
        Uri ServerAddress { get; }
    }
}

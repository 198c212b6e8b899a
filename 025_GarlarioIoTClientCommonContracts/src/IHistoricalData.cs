/*
 * Read-only historical property reading whose name, type, value and timestamp are all strings.
 */
using System;

namespace Garlario.IoT.Client.Common.Contracts
{
    public interface IHistoricalData
    {
        string PropertyName { get; }

        string PropertyType { get; }

        string PropertyValue { get; }

        string DateTime { get; }
    }
}

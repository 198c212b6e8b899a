/*
 * Holds one property reading as text: name, type and value are kept as passed, and the timestamp
 * is formatted once at construction.
 */
using System;
using System.Globalization;
using Garlario.IoT.Client.Common.Contracts;

namespace Garlario.IoT.Client.Common.HistoricalData
{
    public class HistoricalData : IHistoricalData
    {
        public HistoricalData(string propertyName, string propertyType, string propertyValue, DateTime dateTime)
        {
            PropertyName = propertyName;
            PropertyType = propertyType;
            PropertyValue = propertyValue;
            // Invariant culture keeps the separators fixed whatever the thread culture is. fffff
            // truncates to five fractional digits, so 13:05:09.1234567 becomes 13:05:09.12345, and
            // DateTimeKind is not written.
            DateTime = dateTime.ToString(format: "yyyy-MM-dd HH:mm:ss.fffff", provider: CultureInfo.InvariantCulture);
        }

        public string PropertyName { get; }
        public string PropertyType { get; }
        public string PropertyValue { get; }
        public string DateTime { get; }
    }
}

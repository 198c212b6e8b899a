using System;
using System.Globalization;

namespace Garlario.IoT.Client.ConfigurationTool.Converter
{
    /// <summary>
    /// Date formats of the status tab.
    /// </summary>
    internal static class DateTimeFormatter
    {
        /// <summary>
        /// Short display form, e.g. "2024-05-03 14:07"; DateTime.Parse reads it back.
        /// </summary>
        public static string ConvertDateTimeToSmallString(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads an ISO 8601 string such as "2024-05-03T14:07:00Z"; a trailing Z keeps the time as
        /// written.
        /// </summary>
        public static DateTime ConvertISOStringToDateTime(string isoString)
        {
            return DateTime.Parse(isoString, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }
    }
}

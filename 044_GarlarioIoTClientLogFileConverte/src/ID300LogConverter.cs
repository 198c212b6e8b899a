namespace Garlario.IoT.Client.LogFileConverter
{
    using System;
    using System.Collections.Generic;
    using Garlario.IoT.Client.Parser.Contracts;

    /// <summary>
    ///  Differentiates from the Source Files finds the protocols in the Source Folder.
    /// </summary>
    public interface ID300LogConverter
    {
        /// <summary>
        /// Returns the protocol file paths found in the given directories; the timestamp limits
        /// results to files newer than the last conversion.
        /// </summary>
        List<string> GetD300Protocols(IReadOnlyList<string> directories, DateTime lastConvertedFileTimestamp);

        /// <summary>
        /// creates the Map Logs from the Protocols
        /// </summary>
        IReadOnlyList<LogFile> ConvertD300ProtocolsToMapLogs(List<string> d300Protocols, DateTime lastConvertedFileTimestamp);

        /// <summary>
        /// gets the serial number of the d300 instrument
        /// </summary>
        string GetSerialNumberOfD300Instrument(string filePath);
    }
}

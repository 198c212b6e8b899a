/*
 * Finds D300 run workbooks saved as SpreadsheetML XML, copies the new ones into a temporary
 * directory and turns each into a short .ulf log of IoT report entries. It also reads the
 * instrument serial number from the newest workbooks in a directory. GetD300Protocols empties the
 * target directory and gathers *.xml files whose names carry a date and minute. It drops those
 * older than the last converted timestamp, copies at most 100 and keeps the copies that parse as
 * XML. ConvertD300ProtocolsToMapLogs rechecks each copy's Started cell, then for each protocol
 * fills the two extracted-value fields before building entries from them and writing the .ulf file
 * beside the copy. Each GetD300Protocols call deletes the target directory, so copies and .ulf
 * files from an earlier call must be used before the next call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.LogFileConverter
{
    /// <summary>
    /// Holds per-protocol parse results in instance fields, so one protocol must be extracted,
    /// turned into entries and written before the next one is extracted.
    /// </summary>
    public class D300LogConverter : ID300LogConverter
    {
        /// <summary>
        /// Root under which every temporary directory is created; GetD300Protocols deletes it
        /// recursively at the start of each call.
        /// </summary>
        private readonly ID300TargetPathProvider _d300TargetPathProvider;
        /// <summary>
        /// Parses names such as "Assay 2019-06-07 1129 (2)" into year 2019, month 06, day 07, hour
        /// 11, minute 29 and version " (2)". A space must precede the year. The pattern is not
        /// anchored, so a trailing ".xml" still matches.
        /// </summary>
        private const string TITLE_REGEX = @".* (?<year>\d+)-(?<month>\d+)-(?<day>\d+) (?<hour>\d{2})(?<minute>\d{2})(?<version>\s\(\d+\))*";
        /// <summary>
        /// Caps how many files a single call copies or scans for a serial number.
        /// </summary>
        private const int MAX_COUNT_OF_FILES_TO_TRACK = 100;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// SpreadsheetML namespace; the Worksheet, Row and Data elements and the Name and Type
        /// attributes are all qualified with it.
        /// </summary>
        private static readonly XNamespace XNamespace = "urn:schemas-microsoft-com:office:spreadsheet";
        /// <summary>
        /// Summary sheet rows as first-cell to last-cell pairs, replaced by
        /// ExtractRelevantEntriesFromProtocol and read by both Create methods.
        /// </summary>
        private Dictionary<string, string> _extractedSummaryValues = new Dictionary<string, string>();
        /// <summary>
        /// Fluid name to head number from the Events sheet; only its count is written to the log.
        /// </summary>
        private Dictionary<string, string> _extractedHeadValues = new Dictionary<string, string>();

        public D300LogConverter(ILoggingChannelFactory loggingChannelFactory)
        {
            // Uses the default provider, whose path sits under CommonApplicationData.
            _d300TargetPathProvider = new D300TargetPathProvider();
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(D300LogConverter));
        }

        public D300LogConverter(ILoggingChannelFactory loggingChannelFactory, ID300TargetPathProvider d300TargetPathProvider)
        {
            // Lets the caller choose the root for the temporary copies and the serial-number
            // scratch directory.
            _d300TargetPathProvider = d300TargetPathProvider;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(D300LogConverter));
        }

        public List<string> GetD300Protocols(IReadOnlyList<string> directories, DateTime lastConvertedFileTimestamp)
        {
            var filesOfAllDirectories = new List<string>();
            // Blank or whitespace entries are skipped rather than treated as missing directories.
            var directoriesNotEmpty = directories.Where(x => !string.IsNullOrWhiteSpace(x));
            if (Directory.Exists(_d300TargetPathProvider.TargetPath))
            {
                // Wipes copies and .ulf files from the previous call; deletion failures are only
                // logged, so leftovers may remain.
                DeleteDirectory(_d300TargetPathProvider.TargetPath);
            }

            foreach (var directory in directoriesNotEmpty)
            {
                // The first missing directory aborts the whole call, and files gathered from
                // earlier directories are discarded.
                if (!Directory.Exists(directory))
                {
                    _loggingChannel.Log(() => "Given path to log files does not exist" + directory);
                    throw new InvalidOperationException("Given path to log files does not exist" + directory);
                }

                // Searches all subdirectories, so the same file name can come from several places;
                // CopyFilesToTempDirectory resolves such clashes.
                filesOfAllDirectories.AddRange(Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories));
            }

            // order and limit the range of files
            var allOrderedRelevantFiles = GetMaxCountOfFilesOrdered(filesOfAllDirectories, lastConvertedFileTimestamp);
            // Returns null, not an empty list, when every matching file is older than
            // lastConvertedFileTimestamp; an empty list comes back when no file name matches at
            // all.
            return allOrderedRelevantFiles != null ? FilterAllValidFiles(CopyFilesToTempDirectory(allOrderedRelevantFiles)) : null;
        }

        private void DeleteDirectory(string directory)
        {
            try
            {
                Directory.Delete(directory, true);
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                _loggingChannel.LogException(
                    () => "UnauthorizedAccessException: Access to the directory " + directory + " is denied. " + unauthorizedAccessException.Message,
                    unauthorizedAccessException);
            }
            catch (DirectoryNotFoundException directoryNotFoundException)
            {
                _loggingChannel.LogException(
                    () => "DirectoryNotFoundException: The directory " + directory + " was not found. " + directoryNotFoundException.Message,
                    directoryNotFoundException);
            }
            catch (IOException ioException)
            {
                _loggingChannel.LogException(
                    () => "IOException: An I/O error occurred while deleting the directory " + directory + ". " + ioException.Message,
                    ioException);
            }
        }

        public IReadOnlyList<LogFile> ConvertD300ProtocolsToMapLogs(List<string> d300Protocols, DateTime lastConvertedFileTimestamp)
        {
            var listOfLogFiles = new List<LogFile>();
            // An empty input yields an empty list without touching the file system.
            if (!d300Protocols.Any())
            {
                return listOfLogFiles;
            }

            var newRelevantProtocols = new List<string>();
            foreach (var file in d300Protocols)
            {
                // An empty result means no Summary sheet, no Started row or an unreadable file,
                // and the file is silently skipped.
                var runStartTimeStamp = GetRunStartTimeStamp(file);
                if (string.IsNullOrWhiteSpace(runStartTimeStamp))
                {
                    continue;
                }

                try
                {
                    // The Started cell text, such as 2019-06-07T11:29:58.463, is parsed
                    // culture-independently.
                    var startTimestampParsed = DateTime.Parse(runStartTimeStamp, CultureInfo.InvariantCulture);
                    // This strict comparison is the exact filter: a run started at 11:29:30 passes
                    // the minute-level name filter for a last timestamp of 11:29:45, but it is
                    // dropped here.
                    if (startTimestampParsed > lastConvertedFileTimestamp)
                    {
                        newRelevantProtocols.Add(file);
                    }
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() => "An exception has been thrown when parsing Datetime '" + runStartTimeStamp + "'", ex);
                    // A single unparsable start time aborts the conversion of the whole batch.
                    throw;
                }
            }

            foreach (var protocol in newRelevantProtocols)
            {
                // Must run first: it replaces the extracted fields that the next two calls read.
                ExtractRelevantEntriesFromProtocol(protocol);
                // create a list in format of Strings for each entry in an log file
                var newEntriesOfLogFile = CreateMapLogEntriesOutOfExtractedValues();
                // The .ulf file is written into the directory of the temporary copy, not into the
                // instrument's source directory.
                listOfLogFiles.Add(CreateMapLogFromExtractedInformation(Path.GetDirectoryName(protocol), newEntriesOfLogFile));
            }

            return listOfLogFiles.AsReadOnly();
        }

        /// <summary>
        /// Method for extracting of the Serial number
        /// </summary>
        /// <param name="filePath">Directory containing the log files</param>
        /// <returns>SerialNumber</returns>
        public string GetSerialNumberOfD300Instrument(string filePath)
        {
            var directoryInfo = new DirectoryInfo(filePath);
            // Only the top level is searched, and the extension comparison is case-sensitive, so a
            // file ending in .XML is ignored.
            var files = directoryInfo.GetFiles().Where(x => x.Extension.Equals(".xml")).ToList();

            if (!files.Any())
            {
                // An empty string means no workbook was found; the caller also receives empty when
                // no file yields a serial number.
                return string.Empty;
            }

            var regex = new Regex(TITLE_REGEX);

            // Getting the file creation time from the file name.

            var orderedList = new List<FileInfo>();

            foreach (var file in files)
            {
                // Matches against the full name including .xml, which works because TITLE_REGEX is
                // not anchored.
                var result = regex.Match(file.Name);
                if (result.Success)
                {
                    try
                    {
                        // Assigning FileInfo.CreationTime writes that time to the file on disk. An
                        // IOException here is therefore reported as "FileInUse". Bad date parts,
                        // such as month 13, are not caught and propagate.
                        file.CreationTime = new DateTime(int.Parse(result.Groups["year"].Value),
                                                         int.Parse(result.Groups["month"].Value),
                                                         int.Parse(result.Groups["day"].Value),
                                                         int.Parse(result.Groups["hour"].Value),
                                                         int.Parse(result.Groups["minute"].Value),
                                                         0);
                        orderedList.Add(file);
                    }
                    catch (IOException ioException)
                    {
                        _loggingChannel.LogException(() => "The File '" + file.Name + "' is in use.", ioException);
                        // Ends the whole lookup at once; no further files are tried.
                        return "FileInUse";
                    }
                }
            }

            // order summary log files by CreationTime
            var ordered = orderedList.OrderByDescending(x => x.CreationTime).ToList();
            // Sorting is newest first, so trimming keeps the 100 newest workbooks.
            if (ordered.Count > MAX_COUNT_OF_FILES_TO_TRACK)
            {
                ordered.RemoveRange(MAX_COUNT_OF_FILES_TO_TRACK, ordered.Count - MAX_COUNT_OF_FILES_TO_TRACK);
            }

            return FindSerialNumber(ordered);
        }

        private string FindSerialNumber(List<FileInfo> orderedList)
        {
            // A random subdirectory keeps this scratch area apart from protocol copies under the
            // same root.
            var tempSerialNumberDir = Path.Combine(_d300TargetPathProvider.TargetPath, Path.GetRandomFileName());
            Directory.CreateDirectory(tempSerialNumberDir);
            var serialNumber = string.Empty;

            for (var i = 0; i < orderedList.Count; i++)
            {
                var fullFilePath = Path.Combine(tempSerialNumberDir, orderedList[i].Name);

                try
                {
                    // The copy is read instead of the original. Any copy or parse error is logged
                    // and the next, older file is tried.
                    File.Copy(orderedList[i].FullName, fullFilePath);
                    serialNumber = ExtractSerialNumber(fullFilePath);
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() => "An exception has been thrown during copying the file '" + orderedList[i].FullName + "' and extracting the serial number", ex);
                    // Removes a possibly partial copy so the scratch directory can be deleted
                    // afterwards.
                    File.Delete(fullFilePath);
                }

                // Stops at the newest workbook that yields a non-blank serial number.
                if (!string.IsNullOrWhiteSpace(serialNumber))
                {
                    break;
                }
            }

            try
            {
                // Failure to remove the scratch directory is only logged, and the serial number is
                // still returned.
                Directory.Delete(tempSerialNumberDir, true);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "An exception has been thrown during deleting the Directory '" + tempSerialNumberDir + "'", ex);
            }

            return serialNumber;
        }

        private string ExtractSerialNumber(string pathOfFile)
        {
            try
            {
                // Only the first Worksheet whose Name is exactly "Summary" is searched.
                var summarySheet = XDocument.Load(pathOfFile).Root?.Descendants(XNamespace + "Worksheet").FirstOrDefault(x => x.Attribute(XNamespace + "Name").Value.Equals("Summary"));
                return summarySheet != null ? GetSerialNumberFromSummarySheet(summarySheet) : string.Empty;
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Extracting the serial number throw an exception", ex);
                // Rethrown so that FindSerialNumber logs it and moves on to the next file.
                throw;
            }
        }

        private static string GetSerialNumberFromSummarySheet(XContainer summarySheet)
        {
            // Returns the first row that produces a value; rows without a "Serial Number" label
            // give empty and are passed over.
            foreach (var elementRow in summarySheet.Descendants(XNamespace + "Row"))
            {
                var data = GetSerialNumberFromRowNodes(elementRow.Descendants(XNamespace + "Data"));
                if (!string.IsNullOrEmpty(data))
                {
                    return data;
                }
            }

            return string.Empty;
        }

        private static string GetSerialNumberFromRowNodes(IEnumerable<XElement> rowDataNodes)
        {
            // Set once the "Serial Number" label cell is seen, so the cell right after it is taken
            // as the value.
            var isRightElement = false;
            foreach (var dataInRow in rowDataNodes)
            {
                if (isRightElement)
                {
                    var serialNumber = dataInRow.Value;
                    // An empty cell after the label ends the search of this row; later cells are
                    // not consulted.
                    return string.IsNullOrEmpty(serialNumber) ? string.Empty : serialNumber;
                }

                if (dataInRow.Value.Equals("Serial Number"))
                {
                    isRightElement = true;
                }
            }

            return string.Empty;
        }

        private List<string> CopyFilesToTempDirectory(List<FileInfo> allOrderedRelevantFiles)
        {
            // Each call gets a fresh random directory under the target root, so copies from
            // earlier calls cannot clash by name.
            var tempPath = Path.Combine(_d300TargetPathProvider.TargetPath, Path.GetRandomFileName());
            Directory.CreateDirectory(tempPath);
            var listCopiedFiles = new List<string>();

            for (var i = 0; i < allOrderedRelevantFiles.Count; i++)
            {
                var fullFilePath = Path.Combine(tempPath, allOrderedRelevantFiles[i].Name);
                // Two sources with the same file name, e.g. "Run 2019-06-07 1129.xml" from two
                // folders, would collide. Each later duplicate gets its own random subdirectory.
                if (File.Exists(fullFilePath))
                {
                    var uniqueSubPath = Path.Combine(tempPath, Path.GetRandomFileName());
                    Directory.CreateDirectory(uniqueSubPath);
                    fullFilePath = Path.Combine(uniqueSubPath, allOrderedRelevantFiles[i].Name);
                }

                try
                {
                    File.Copy(allOrderedRelevantFiles[i].FullName, fullFilePath);
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() => "Error during copy file '" + allOrderedRelevantFiles[i].FullName + "'", ex);
                    // A failed copy aborts the call and leaves the partly filled temporary
                    // directory behind.
                    throw;
                }

                // Preserves the oldest-first order produced by GetMaxCountOfFilesOrdered.
                listCopiedFiles.Add(fullFilePath);
            }

            return listCopiedFiles;
        }

        private List<string> FilterAllValidFiles(List<string> files)
        {
            var validFiles = new List<string>();
            for (var i = 0; i < files.Count; i++)
            {
                try
                {
                    // The document is loaded only to prove it parses and is then discarded; it is
                    // parsed again during conversion.
                    XDocument.Load(files[i]);
                    validFiles.Add(files[i]);
                }
                catch (Exception ex)
                {
                    // Invalid copies stay on disk but are left out of the returned list.
                    _loggingChannel.LogException(() => "Exception occurred during loading of xml file! " + files[i], ex);
                }
            }

            return validFiles;
        }

        // for incremental converting of the new log files the RunStartTimestamp is loaded to skip the old log files
        private string GetRunStartTimeStamp(string filePath)
        {
            try
            {
                // Uses the same Summary lookup as ExtractSerialNumber.
                var summarySheet = XDocument.Load(filePath).Root?.Descendants(XNamespace + "Worksheet").FirstOrDefault(x => x.Attribute(XNamespace + "Name").Value.Equals("Summary"));
                if (summarySheet != null)
                {
                    foreach (var elementRow in summarySheet.Descendants(XNamespace + "Row"))
                    {
                        var data = elementRow.Descendants(XNamespace + "Data").ToList();
                        // The first row whose first cell reads "Started" supplies the second cell
                        // as the raw timestamp. A row with only that one cell throws and ends in
                        // the catch below.
                        if (data.Any() && data[0].Value.Equals("Started"))
                        {
                            return data[1].Value;
                        }
                    }
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Error during creation RunStartTimeStamp for file " + filePath, ex);
                // Any failure yields an empty string, which makes the caller skip the file instead
                // of stopping.
                return string.Empty;
            }
        }

        private List<string> CreateMapLogEntriesOutOfExtractedValues()
        {
            var entriesOfLogFile = new List<string>();

            // Started is preferred and Simulated is used otherwise; if neither key exists, the
            // indexer throws KeyNotFoundException.
            var timestamp = AdjustTimestampFormatToLogEntryFormat(_extractedSummaryValues.ContainsKey("Started")
                                                                      ? _extractedSummaryValues["Started"]
                                                                      : _extractedSummaryValues["Simulated"]);

            // The Protocol value is treated as a path and reduced to its bare file name. It is
            // escaped because it lands inside an XML attribute; "UnsavedProtocol" passes through
            // unchanged.
            var nameOfProtocol = SecurityElement.Escape(Path.GetFileNameWithoutExtension(_extractedSummaryValues["Protocol"]));
            // Entries 1 to 7 all carry the run start time. Only text values from the workbook are
            // escaped, since the timestamp and the count are formatted by code.
            entriesOfLogFile.Add(@"<Log MsgID=""1"" TimeStamp=""" + timestamp + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: InstrumentStatus=Processing"" />");
            entriesOfLogFile.Add(@"<Log MsgID=""2"" TimeStamp=""" + timestamp + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: RunStatus=Processing"" />");
            // The Software Version and User keys must be present, or the indexer throws.
            entriesOfLogFile.Add(@"<Log MsgID=""3"" TimeStamp=""" + timestamp + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: SoftwareName=D300eControl " + SecurityElement.Escape(_extractedSummaryValues["Software Version"]) + @""" />");
            entriesOfLogFile.Add(@"<Log MsgID=""4"" TimeStamp=""" + timestamp + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: UserName=" + SecurityElement.Escape(_extractedSummaryValues["User"]) + @""" />");
            entriesOfLogFile.Add(@"<Log MsgID=""5"" TimeStamp=""" + timestamp + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: RunName=" + nameOfProtocol + @""" />");
            entriesOfLogFile.Add(@"<Log MsgID=""6"" TimeStamp=""" + timestamp + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: MethodName=" + nameOfProtocol + @""" />");
            // This counts distinct fluid names from the Events sheet, not distinct head numbers.
            entriesOfLogFile.Add(@"<Log MsgID=""7"" TimeStamp=""" + timestamp + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: Labware(Dispense Heads)=" + _extractedHeadValues.Count + @""" />");

            // Completed takes precedence over Aborted. When neither is present, only the seven
            // start entries are written and the log ends with the run still Processing.
            if (_extractedSummaryValues.ContainsKey("Completed"))
            {
                var timeOfCompletedRun = AdjustTimestampFormatToLogEntryFormat(_extractedSummaryValues["Completed"]);
                entriesOfLogFile.Add(@"<Log MsgID=""8"" TimeStamp=""" + timeOfCompletedRun + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: RunStatus=Processed"" />");
                entriesOfLogFile.Add(@"<Log MsgID=""9"" TimeStamp=""" + timeOfCompletedRun + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: InstrumentStatus=Idle"" />");
            }
            else if (_extractedSummaryValues.ContainsKey("Aborted"))
            {
                var timeOfAbortedRun = AdjustTimestampFormatToLogEntryFormat(_extractedSummaryValues["Aborted"]);
                entriesOfLogFile.Add(@"<Log MsgID=""8"" TimeStamp=""" + timeOfAbortedRun + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: RunStatus=Aborted"" />");
                entriesOfLogFile.Add(@"<Log MsgID=""9"" TimeStamp=""" + timeOfAbortedRun + @""" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""IoT Data Reported: InstrumentStatus=Idle"" />");
            }

            return entriesOfLogFile;
        }

        // changes timestamp from example '2019-06-07T11:29:58.463' to '2019-06-07 11:29:58.463'
        private string AdjustTimestampFormatToLogEntryFormat(string timestamp)
        {
            try
            {
                // Accepts the ISO form with a T and any other invariant-culture date text.
                var parsedTimestamp = DateTime.Parse(timestamp, CultureInfo.InvariantCulture);

                return parsedTimestamp.ToString("yyyy-MM-dd HH:mm:ss.fff");
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Error while parsing Datetime '" + timestamp + "'", ex);
                // Rethrown, so one bad timestamp aborts ConvertD300ProtocolsToMapLogs.
                throw;
            }
        }

        private LogFile CreateMapLogFromExtractedInformation(string fileDirectory, List<string> newEntriesOfLogFile)
        {
            string filePath;
            DateTime timeOfLastEntry;
            try
            {
                // Uses the same Started or Simulated choice as the entries. The LogFile therefore
                // carries the run start time even when a completion entry exists.
                timeOfLastEntry = DateTime.Parse(_extractedSummaryValues.ContainsKey("Started")
                                                     ? _extractedSummaryValues["Started"]
                                                     : _extractedSummaryValues["Simulated"],
                                                 CultureInfo.InvariantCulture);

                // Dots replace colons so the time can be part of a file name: Started
                // 2019-06-07T11:29:58.463 gives "Logfile 2019-06-07 11.29.58.463.ulf".
                var fileName = "Logfile " + timeOfLastEntry.ToString("yyyy-MM-dd HH.mm.ss.fff") + ".ulf";
                filePath = Path.Combine(fileDirectory, fileName);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Error while creating new Logfile title", ex);
                throw;
            }

            // write the new log file
            try
            {
                // File.CreateText replaces any existing file, so two protocols in one directory
                // with the same start time to the millisecond leave only the later log.
                using (var file = File.CreateText(filePath))
                {
                    foreach (var entry in newEntriesOfLogFile)
                    {
                        file.WriteLine(entry);
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Error while creating a logfile " + filePath, ex);
                throw;
            }

            // Describes the written file with type "ulf" and the run start time.
            return new LogFile(filePath, "ulf", timeOfLastEntry);
        }

        private void ExtractRelevantEntriesFromProtocol(string filePath)
        {
            XDocument xmlContentOfLog;
            try
            {
                // Reparses the copy; a load failure is logged and rethrown, which stops the batch.
                xmlContentOfLog = XDocument.Load(filePath);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Exception is thrown when loading the file '" + filePath + "'.", ex);
                throw;
            }

            if (xmlContentOfLog.Root != null)
            {
                var allSheets = xmlContentOfLog.Root.Descendants(XNamespace + "Worksheet");
                // Both fields are replaced together; a missing Summary or Events sheet sets the
                // matching field to null.
                _extractedSummaryValues = ParseSummarySheet(allSheets.FirstOrDefault(x => x.Attribute(XNamespace + "Name").Value.Equals("Summary")));
                _extractedHeadValues = ParseEventSheet(allSheets.FirstOrDefault(x => x.Attribute(XNamespace + "Name").Value.Equals("Events")));
            }
            else
            {
                _loggingChannel.Log(() => "The Root of the xDocument is null. " + filePath);
            }
        }

        private Dictionary<string, string> ParseSummarySheet(XElement summarySheet)
        {
            if (summarySheet == null)
            {
                _loggingChannel.Log(() => "Cannot parse Summary Sheet, element is null.");
                // The null result is stored in _extractedSummaryValues by the caller.
                return null;
            }

            var extractedValues = new Dictionary<string, string>();

            // Every row is offered; ExtractValuesFromRowAndAddToDictionary decides which become
            // entries.
            foreach (var row in summarySheet.Descendants(XNamespace + "Row"))
            {
                ExtractValuesFromRowAndAddToDictionary(row, extractedValues);
            }

            return extractedValues;
        }

        private static void ExtractValuesFromRowAndAddToDictionary(XElement row, IDictionary<string, string> extractedValues)
        {
            var datasInRow = row.Descendants(XNamespace + "Data").ToList();

            if (datasInRow.Any())
            {
                // A row [Started][2019-06-07T11:29:58.463] gives key Started. With three or more
                // cells, the middle cells are ignored.
                var key = datasInRow.First().Value;
                var value = datasInRow.Last().Value;
                // A blank Protocol cell still produces an entry, so
                // CreateMapLogEntriesOutOfExtractedValues finds a Protocol key.
                if (key.Equals("Protocol") && string.IsNullOrWhiteSpace(value))
                {
                    value = "UnsavedProtocol";
                }

                // A one-cell row has key equal to value and is skipped, as are rows with a blank
                // label or value.
                if (!string.IsNullOrWhiteSpace(key) && !string.IsNullOrWhiteSpace(value) && key != value)
                {
                    // A label repeated in a later row makes Dictionary.Add throw
                    // ArgumentException.
                    extractedValues.Add(key, value);
                }
            }
        }

        private Dictionary<string, string> ParseEventSheet(XElement eventSheet)
        {
            if (eventSheet == null)
            {
                return null;
            }

            var allHeads = new Dictionary<string, string>();
            // Only cells whose Type attribute is "String" are examined.
            var allDatasOfSheet = eventSheet.Descendants(XNamespace + "Data").Where(x => x.Attribute(XNamespace + "Type").Value.Equals("String")).ToList();

            // extract number of heads of row, like example "'Fluid1' dispensed from head 2"
            if (allDatasOfSheet != null && allDatasOfSheet.Any())
            {
                // The fluid name must end in a digit, and the final dot matches any one character.
                // In "'Fluid1' dispensed from head 2." the fluid is Fluid1 and the head is 2.
                var regex = new Regex(@"'(?<nameOfFluid>.*\d+)' dispensed from head (?<headNumber>\d+).");
                foreach (var nodeData in allDatasOfSheet)
                {
                    var match = regex.Match(nodeData.Value);
                    // The first head seen for a fluid is kept; later events for the same fluid add
                    // nothing.
                    if (match.Success && !allHeads.ContainsKey(match.Groups["nameOfFluid"].Value))
                    {
                        allHeads.Add(match.Groups["nameOfFluid"].Value, match.Groups["headNumber"].Value);
                    }
                }
            }

            return allHeads;
        }

        private List<FileInfo> GetMaxCountOfFilesOrdered(List<string> allFiles, DateTime lastConvertedFileTimestamp)
        {
            var filesOfNewConvertedLogFiles = new List<FileInfo>();
            var regex = new Regex(TITLE_REGEX);
            foreach (var file in allFiles)
            {
                // The extension is removed before matching; the parsed minute becomes the sort key
                // with the seconds set to 0.
                var fileName = Path.GetFileNameWithoutExtension(file);
                var result = regex.Match(fileName);
                if (result.Success)
                {
                    try
                    {
                        // The object initializer assigns CreationTime, which writes the parsed
                        // time onto the source file. Any failure there or in parsing is logged and
                        // rethrown.
                        var fileInfo = new FileInfo(file)
                        {
                            CreationTime = new DateTime(int.Parse(result.Groups["year"].Value),
                                                        int.Parse(result.Groups["month"].Value),
                                                        int.Parse(result.Groups["day"].Value),
                                                        int.Parse(result.Groups["hour"].Value),
                                                        int.Parse(result.Groups["minute"].Value),
                                                        0)
                        };

                        filesOfNewConvertedLogFiles.Add(fileInfo);
                    }
                    catch (Exception ex)
                    {
                        _loggingChannel.LogException(() => "Error during parsing the CreationTime", ex);
                        throw;
                    }
                }
            }

            // Oldest first, so files before the returned index are the ones already converted.
            var orderedFiles = filesOfNewConvertedLogFiles.OrderBy(x => x.CreationTime).ToList();
            // With files for 10:00, 11:29 and 12:00 and a last timestamp of 11:29:30, the index is
            // 1 and only the 10:00 file is removed.
            var endIndex = GetIndexOfLastParsedFiles(lastConvertedFileTimestamp, orderedFiles);

            if (endIndex > 0)
            {
                orderedFiles.RemoveRange(0, endIndex);
                if (!orderedFiles.Any())
                {
                    // Null signals that nothing new remains after the already converted files are
                    // removed.
                    return null;
                }
            }

            // Keeps the 100 oldest of the remaining files.
            return orderedFiles.Count <= MAX_COUNT_OF_FILES_TO_TRACK
                ? orderedFiles
                : orderedFiles.GetRange(0, MAX_COUNT_OF_FILES_TO_TRACK);
        }

        // Method is for incremental converting, that already parsed log files will not be parsed again
        private int GetIndexOfLastParsedFiles(DateTime lastConvertedFileTimestamp, List<FileInfo> allFiles)
        {
            // Called on the ordered list, so the first match marks the start of the files to keep.
            var regex = new Regex(TITLE_REGEX);
            for (var i = 0; i < allFiles.Count; i++)
            {
                var actualName = allFiles[i].Name;
                var result = regex.Match(actualName);
                DateTime? actualDateTimeFromTitleNullable = null;

                if (result.Success)
                {
                    try
                    {
                        // Seconds are set to 59, so a file stamped in the same minute as the last
                        // timestamp is kept. For example, 11:29:59 is at or after 11:29:30, and
                        // ConvertD300ProtocolsToMapLogs then applies the exact check.
                        actualDateTimeFromTitleNullable = new DateTime(int.Parse(result.Groups["year"].Value),
                                                                       int.Parse(result.Groups["month"].Value),
                                                                       int.Parse(result.Groups["day"].Value),
                                                                       int.Parse(result.Groups["hour"].Value),
                                                                       int.Parse(result.Groups["minute"].Value),
                                                                       59);
                    }
                    catch (Exception ex)
                    {
                        _loggingChannel.LogException(() => "Error during parsing the CreationTime", ex);
                        throw;
                    }
                }

                // A name that does not match TITLE_REGEX never ends the search.
                if (actualDateTimeFromTitleNullable.HasValue && actualDateTimeFromTitleNullable >= lastConvertedFileTimestamp)
                {
                    return i;
                }
            }

            // No file is newer: all are dropped.
            return allFiles.Count;
        }
    }
}

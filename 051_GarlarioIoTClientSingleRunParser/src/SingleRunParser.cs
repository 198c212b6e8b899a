/*
 * Finds an instrument serial number in log files, with the search chosen by platform. Spark reads
 * version-named folders, and D300e hands off to D300LogConverter. Every other platform gathers
 * .xml, .ulf and .zlf files from the given folder and a platform default folder, sorts them newest
 * first by the timestamp in the file name, copies each in turn to one temp file and scans its
 * lines from the end. Line parsers keep non-real numbers in a static field, so the user can be
 * offered that simulation number. SerialNumberParser must run first, because it sets the dialog
 * service and the static fields the other methods read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Garlario.IoT.Client.DialogServiceProvider;
using Garlario.IoT.Client.LogFileConverter;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.SingleRunParser
{
	public class SingleRunParser
	{
		/// <summary>
		/// A line parser returns true when the line yields the serial number to use, and writes
		/// that number to serialNumber.
		/// </summary>
		private delegate bool LineParserDelegate(string line, out string serialNumber);

		/// <summary>
		/// Captures the instrument name and the number. IsRealSerialNumber uses the name to decide
		/// whether the number is real or simulated.
		/// </summary>
		private static readonly Regex FluentRegex = new Regex("ConfigurationInfo:\\sUSB:GARLARIO,(?<name>\\w+),(?<sn>\\d+)/INSTRUMENT real");

		private static readonly Regex UniversalRegexWithoutMapBase = new Regex("Instrument SN: (?<sn>\\d*)");

		private static readonly Regex UniversalRegexWithMapBase = new Regex("Initialize - .*:.*,.*,(?<sn>.*?)\\s/.*Start Initialize MoveableAxis");

		/// <summary>
		/// Fallback for Fluent lines that have MODULE and FUNCTION after the number instead of
		/// INSTRUMENT real.
		/// </summary>
		private static readonly Regex TeMotionRegex = new Regex("USB:GARLARIO,(?<name>\\w+),(?<sn>\\d+)/MODULE:\\d+/FUNCTION:\\d+");

		/// <summary>
		/// Matches only a successful RFV response from device M1; the Response value is the serial
		/// number.
		/// </summary>
		private static readonly Regex EvoRegex = new Regex("Channel=\"Garlario/Communication/RspLibrary/Commands\" Type=\"RspLogMessage\" Severity=\"Normal\" Command=\"RFV\" ProtocolMsgID=\"\\d+\" DeviceID=\"M1\" Parameters=\"2\" Response=\"(?<sn>\\d+)\" ReturnCode=\"0\"");

		/// <summary>
		/// IsRealSerialNumber rejects this EVO number, so it is kept in _simulationSerialNumber
		/// instead.
		/// </summary>
		private const string EVO_SIMULATION_SERIAL_NUMBER = "106";

		private const string SCAN_FAILED_CAPTION = "Scan Failed";

		private const string NO_LOGS_FOUND_MESSAGE = "Please provide a path with log files or restart your instrument and execute an initialization.";

		private const string LOGS_ARE_IN_USE_MESSAGE = "Files of given path are currently used by another process, please close the files and retry.";

		private const string INVALID_SN_FOUND = "The serial number found was invalid, please restart your instrument and execute an initialization.";

		private readonly IParserSettingsRepository _parserSettingsRepository;

		private readonly ILoggingChannelFactory _loggingFactory;

		private readonly LineParserDelegate _fluentLineParserDelegate;

		private readonly LineParserDelegate _universalLineParserDelegate;

		/// <summary>
		/// Static and shared by all instances. SerialNumberParser sets it, and the static parsers
		/// and GetLogFilePathForPlatform read it.
		/// </summary>
		private static string? _selectedPlatform;

		/// <summary>
		/// Holds the last non-real number seen by a line parser in the current search. It is reset
		/// at the start of each SerialNumberParser call, and HandleOnlySimSnFound offers it to the
		/// user.
		/// </summary>
		private static string? _simulationSerialNumber;

		/// <summary>
		/// Set on each SerialNumberParser call; the warning and question dialogs need it.
		/// </summary>
		private IDialogService? _dialogService;

		public SingleRunParser(IParserSettingsRepository parserSettingsRepository, ILoggingChannelFactory loggingFactory)
		{
			_parserSettingsRepository = parserSettingsRepository;
			_loggingFactory = loggingFactory;
			// The method groups are wrapped once here, so every file scan reuses the same delegate
			// instances.
			_fluentLineParserDelegate = FluentLineParser;
			_universalLineParserDelegate = UniversalLineParser;
		}

		/// <summary>
		/// Keeps only files whose name contains a yyyy-MM-dd HH.mm.ss timestamp, optionally
		/// followed by .fff milliseconds, and returns their full paths newest first. Files whose
		/// names lack such a timestamp are dropped from the result, not added at the end.
		/// </summary>
		private List<string> OrderLogFilesTimeStampByDescending(List<string> listOfLogPaths)
		{
			Regex regex = new Regex(".*(?<date>\\d{4}-\\d{2}-\\d{2})\\s(?<time>\\d{2}[.]\\d{2}[.]\\d{2})([.](?<ms>\\d{3}))?");
			List<LogFile> list = new List<LogFile>();
			FileInfo[] array = (from x in listOfLogPaths
								select new FileInfo(x)).ToArray();
			foreach (FileInfo fileInfo in array)
			{
				Match match = regex.Match(fileInfo.Name);
				if (match.Success)
				{
					string date = match.Groups["date"].Value;
					string time = match.Groups["time"].Value;
					string milliseconds = match.Groups["ms"]?.Value;
					// When there are no milliseconds the group value is empty, so nothing is added
					// to the text.
					if (!string.IsNullOrWhiteSpace(milliseconds))
					{
						milliseconds = "." + milliseconds;
					}
					// The text becomes yyyy/MM/dd HH:mm:ss plus any .fff. The regex checks only
					// for digits, so an impossible value such as month 13 makes DateTime.Parse
					// throw.
					string timestampText = date.Replace('-', '/') + " " + time.Replace('.', ':') + milliseconds;
					LogFile item = new LogFile
					{
						Timestamp = DateTime.Parse(timestampText),
						Path = fileInfo.FullName
					};
					list.Add(item);
				}
			}
			return (from x in list
					orderby x.Timestamp descending
					select x.Path).ToList();
		}

		/// <summary>
		/// Returns true with serialNumber set when a number is found; otherwise it shows a warning
		/// and returns false. When platform is not null it overrides the repository's DeviceType.
		/// Spark and D300e return early, and all other platforms use the file search below.
		/// </summary>
		public bool SerialNumberParser(string logFilesPath, CancellationToken cToken, string platform, IDialogService dialogService, out string serialNumber)
		{
			_dialogService = dialogService;
			serialNumber = string.Empty;
			_simulationSerialNumber = string.Empty;
			_selectedPlatform = platform ?? _parserSettingsRepository.Data.DeviceType;
			if (_selectedPlatform.Equals("Spark"))
			{
				// A null result covers three cases: a missing folder, no version folders, or no
				// numeric serial folder.
				serialNumber = SparkSerialNumberFinder(logFilesPath);
				if (serialNumber == null)
				{
					ShowWarningMessageBox(NO_LOGS_FOUND_MESSAGE, SCAN_FAILED_CAPTION);
				}
				return serialNumber != null;
			}
			if (_selectedPlatform.Equals("D300e"))
			{
				serialNumber = D300SerialNumberFinder(logFilesPath);
				bool noSerialNumber = string.IsNullOrWhiteSpace(serialNumber);
				if (noSerialNumber)
				{
					ShowWarningMessageBox(NO_LOGS_FOUND_MESSAGE, SCAN_FAILED_CAPTION);
				}
				// D300 reports a locked file as the text "FileInUse". It clears the number but
				// still returns true, because noSerialNumber was computed before the reset.
				if (!noSerialNumber && serialNumber.Equals("FileInUse"))
				{
					ShowWarningMessageBox(LOGS_ARE_IN_USE_MESSAGE, SCAN_FAILED_CAPTION);
					serialNumber = string.Empty;
				}
				return !noSerialNumber;
			}
			// Only Fluent and EVO have a default folder. For any other platform
			// GetLogFilePathForPlatform returns an empty string, which Directory.Exists rejects,
			// so the second list is empty. This call has to come after _selectedPlatform is set.
			List<string> logFiles = LogfilePathFinder.GetLogFilePaths(logFilesPath, new string[3] { ".xml", ".ulf", ".zlf" }).ToList();
			List<string> platformLogFiles = LogfilePathFinder.GetLogFilePaths(GetLogFilePathForPlatform(), new string[3] { ".xml", ".ulf", ".zlf" }).ToList();
			if (!logFiles.Any() && !platformLogFiles.Any())
			{
				ShowWarningMessageBox(NO_LOGS_FOUND_MESSAGE, SCAN_FAILED_CAPTION);
				return false;
			}
			// The two lists are merged before sorting, so files from both places are interleaved
			// by the timestamp in their names.
			logFiles.AddRange(platformLogFiles);
			List<string> orderedLogFiles = OrderLogFilesTimeStampByDescending(logFiles);
			// One fixed temp path is reused for every file, and each copy overwrites the previous
			// one.
			string tempCurrentLogfilePath = CreateTempFolderForLogFile();
			bool found = LookForSerialNumber(cToken, orderedLogFiles, tempCurrentLogfilePath, ref serialNumber);
			if (!found)
			{
				// Runs only when no real number was found. It may adopt the simulation number if
				// the user agrees.
				found = HandleOnlySimSnFound(ref serialNumber);
			}
			// The temp copy is removed whatever the outcome. Its read-only flag is cleared first,
			// because File.Delete fails on read-only files.
			if (File.Exists(tempCurrentLogfilePath))
			{
				RemoveReadOnlyAttribute(tempCurrentLogfilePath);
				File.Delete(tempCurrentLogfilePath);
			}
			if (found)
			{
				return true;
			}
			if (string.IsNullOrWhiteSpace(serialNumber))
			{
				ShowWarningMessageBox(INVALID_SN_FOUND, "Invalid serial number");
			}
			else
			{
				ShowWarningMessageBox(NO_LOGS_FOUND_MESSAGE, SCAN_FAILED_CAPTION);
			}
			return false;
		}

		/// <summary>
		/// Only overwrites serialNumber on success. An empty list returns false without touching
		/// the temp file.
		/// </summary>
		private bool LookForSerialNumber(CancellationToken cToken, List<string> logFiles, string tempLogFilePath, ref string serialNumber)
		{
			string foundSerialNumber = string.Empty;
			if (!logFiles.Any())
			{
				return false;
			}
			if (!FindRealSerialNumberInLogs(cToken, logFiles, tempLogFilePath, ref foundSerialNumber))
			{
				return false;
			}
			serialNumber = foundSerialNumber;
			return true;
		}

		/// <summary>
		/// Makes sure the shared temp folder exists under common application data and returns the
		/// path of the one temp file inside it. The file itself is not created here.
		/// </summary>
		private static string CreateTempFolderForLogFile()
		{
			string environmentSpecificCommonFolderForPlatform = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario\\IoT Client\\Temp\\");
			if (!Directory.Exists(environmentSpecificCommonFolderForPlatform))
			{
				Directory.CreateDirectory(environmentSpecificCommonFolderForPlatform);
			}
			return Path.Combine(environmentSpecificCommonFolderForPlatform, "temp.logfile");
		}

		private bool FindRealSerialNumberInLogs(CancellationToken cToken, IEnumerable<string> logfilePaths, string tempCurrentLogfilePath, ref string serialNumber)
		{
			// Clears a read-only flag left on the temp file, so the overwriting copy below can
			// succeed.
			RemoveReadOnlyAttribute(tempCurrentLogfilePath);
			foreach (string item in logfilePaths)
			{
				try
				{
					// If the copy fails for any reason, this file is skipped and the next, older
					// file is tried.
					File.Copy(item, Path.Combine(tempCurrentLogfilePath), overwrite: true);
				}
				catch
				{
					continue;
				}
				try
				{
					// Platform names are compared exactly here, so which parser runs depends on
					// the casing the caller passed.
					if (_selectedPlatform == "EVO")
					{
						if (EvoParser(tempCurrentLogfilePath, out serialNumber, cToken))
						{
							return true;
						}
						continue;
					}
					if (_selectedPlatform == "Fluent")
					{
						// The original path is passed only so its extension can be checked; the
						// content is read from the temp copy.
						if (GenericLineParser(item, tempCurrentLogfilePath, out serialNumber, cToken, _fluentLineParserDelegate))
						{
							return true;
						}
						continue;
					}
					if (PlatformIsUniversal(_selectedPlatform))
					{
						if (GenericLineParser(item, tempCurrentLogfilePath, out serialNumber, cToken, _universalLineParserDelegate))
						{
							return true;
						}
						continue;
					}
				}
				catch (OperationCanceledException)
				{
					// Cancellation ends the whole search with false. Other exceptions from the
					// parsers go up to the caller.
					return false;
				}
			}
			return false;
		}

		private bool PlatformIsUniversal(string platform)
		{
			// Any name other than these four counts as universal, including unknown names.
			return platform != "Fluent" && platform != "EVO" && platform != "D300e" && platform != "Spark";
		}

		/// <summary>
		/// Clears the read-only flag when it is set; a file that was not read-only is marked hidden
		/// instead. A missing file is left alone.
		/// </summary>
		private static void RemoveReadOnlyAttribute(string path)
		{
			if (File.Exists(path))
			{
				FileAttributes fileAttributes = File.GetAttributes(path);
				if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					fileAttributes = RemoveAttribute(fileAttributes, FileAttributes.ReadOnly);
					File.SetAttributes(path, fileAttributes);
				}
				else
				{
					File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.Hidden);
				}
			}
		}

		private static FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
		{
			// For example, ReadOnly | Archive with ReadOnly removed leaves Archive.
			return attributes & ~attributesToRemove;
		}

		/// <summary>
		/// Returns the logging server folder for Fluent or EVO, compared without regard to case.
		/// Any other platform gets an empty string, which means there is no default folder.
		/// </summary>
		private static string GetLogFilePathForPlatform()
		{
			string commonDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			if (_selectedPlatform.Equals("Fluent", StringComparison.InvariantCultureIgnoreCase))
			{
				return Path.Combine(commonDataPath, "Garlario\\LoggingServer\\LogFiles\\");
			}
			if (_selectedPlatform.Equals("Evo", StringComparison.InvariantCultureIgnoreCase))
			{
				return Path.Combine(commonDataPath, "Garlario\\LoggingServer\\LogFiles\\2.3\\");
			}
			return string.Empty;
		}

		private static bool GenericLineParser(string logfilePath, string tempCurrentLogfilePath, out string serialNumber, CancellationToken cToken, LineParserDelegate lineParser)
		{
			bool result = false;
			serialNumber = string.Empty;
			// For .zlf files the temp copy is opened as a zip, and each entry is scanned until one
			// yields a number.
			if (Path.GetExtension(logfilePath) == ".zlf")
			{
				// The catch below swallows every exception, OperationCanceledException included.
				// So a bad archive, or a cancellation here, gives false for this file and the
				// search moves on.
				try
				{
					using ZipArchive zipArchive = ZipFile.Open(tempCurrentLogfilePath, ZipArchiveMode.Read);
					foreach (ZipArchiveEntry entry in zipArchive.Entries)
					{
						using StreamReader reader = new StreamReader(entry.Open());
						if (GenericPreParser(reader, out serialNumber, cToken, lineParser))
						{
							result = true;
							break;
						}
					}
				}
				catch
				{
				}
			}
			else
			{
				using StreamReader fileReader = new StreamReader(tempCurrentLogfilePath);
				result = GenericPreParser(fileReader, out serialNumber, cToken, lineParser);
			}
			return result;
		}

		/// <summary>
		/// Expects version-named subfolders, each holding folders named by serial number. Returns
		/// the name of the most recently written numeric folder inside the highest version, or
		/// null.
		/// </summary>
		internal string? SparkSerialNumberFinder(string logfilePath)
		{
			if (!Directory.Exists(logfilePath))
			{
				return null;
			}
			List<string> list = (from f in new DirectoryInfo(logfilePath).GetDirectories()
								 select f.Name).ToList();
			if (!list.Any())
			{
				return null;
			}
			Regex regex = new Regex("(\\d{1,2}\\.\\d{1,3}|\\d{1,2}\\.\\d{1,3}.\\d{1,3})(SP|RC)(\\d{1,3})");
			Dictionary<Version, string> dictionary = new Dictionary<Version, string>();
			foreach (string directoryName in list)
			{
				Version version = null;
				Match match = regex.Match(directoryName.Replace(" ", ""));
				if (match.Success)
				{
					string versionText = match.Groups[1].Value;
					string releaseType = match.Groups[2].Value;
					int.TryParse(match.Groups[3].Value, out var releaseNumber);
					switch (releaseType)
					{
					case "SP":
						version = Version.Parse(versionText);
						// Version.Parse("7.1") gives Build -1, so Build is set to 0. SP adds 1000
						// to its number, so 7.1SP2 becomes 7.1.0.1002 and sorts above plain 7.1,
						// which is 7.1.0.1000.
						version = new Version(version.Major, version.Minor, (version.Build <= 0) ? 0 : version.Build, releaseNumber + 1000);
						break;
					case "RC":
						version = Version.Parse(versionText);
						version = new Version(version.Major, version.Minor, (version.Build > 0) ? version.Build : 0, releaseNumber);
						break;
					}
				}
				else
				{
					// A name that is not a version leaves version null, and the folder is skipped.
					Version.TryParse(directoryName, out version);
					if (version != null)
					{
						int build = ((version.Build > 0) ? version.Build : 0);
						version = new Version(version.Major, version.Minor, build, 1000);
					}
				}
				if (version != null)
				{
					// Two folders that turn into the same Version, such as 7.1 and 7.1.0 (both
					// 7.1.0.1000), make Add throw an ArgumentException.
					dictionary.Add(version, directoryName);
				}
			}
			if (!dictionary.Any())
			{
				return null;
			}
			string rootPath = logfilePath;
			// The folder of the highest version is searched.
			KeyValuePair<Version, string> keyValuePair = dictionary.OrderBy(entry => entry.Key).Last();
			foreach (DirectoryInfo serialDirectory in from d in new DirectoryInfo(Path.Combine(rootPath, keyValuePair.Value)).GetDirectories()
													  orderby d.LastWriteTime descending
													  select d)
			{
				// Names that are not numbers, or that are 0, parse to 0 and are skipped.
				long.TryParse(serialDirectory.Name, out var parsedSerialNumber);
				if (parsedSerialNumber != 0)
				{
					return parsedSerialNumber.ToString();
				}
			}
			return null;
		}

		private string? D300SerialNumberFinder(string logFilesPath)
		{
			if (!Directory.Exists(logFilesPath))
			{
				return null;
			}
			// If the folder is missing the result is null, which SerialNumberParser reports as no
			// logs found.
			return new D300LogConverter(_loggingFactory).GetSerialNumberOfD300Instrument(logFilesPath);
		}

		/// <summary>
		/// Reads the whole stream, splits it on \n and tests the lines from last to first, so the
		/// latest matching line in the file wins. Lines keep any trailing \r from CRLF line
		/// endings.
		/// </summary>
		private static bool GenericPreParser(StreamReader reader, out string serialNumber, CancellationToken cToken, LineParserDelegate platformBasedLineParser)
		{
			// Cancellation is raised as OperationCanceledException, which
			// FindRealSerialNumberInLogs turns into false.
			if (cToken.IsCancellationRequested)
			{
				cToken.ThrowIfCancellationRequested();
			}
			bool result = false;
			serialNumber = string.Empty;
			IEnumerable<string> enumerable = (from r in reader.ReadToEnd().Split('\n')
											  select r).ToList().AsEnumerable().Reverse();
			foreach (string item in (from r in enumerable
									 select r).ToList())
			{
				if (cToken.IsCancellationRequested)
				{
					cToken.ThrowIfCancellationRequested();
				}
				if (platformBasedLineParser(item, out serialNumber))
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false when no simulation number was recorded or the user answers No. Yes adopts
		/// the number and returns true.
		/// </summary>
		private bool HandleOnlySimSnFound(ref string serialNumber)
		{
			if (string.IsNullOrWhiteSpace(_simulationSerialNumber))
			{
				return false;
			}
			if (_dialogService.ShowMessageBox("Serial Number found: " + _simulationSerialNumber + "\r\n\r\nWould you like to update the Instrument with the Serial Number of a simulation?", "Only Serial Number of Simulation Found", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				serialNumber = _simulationSerialNumber;
				return true;
			}
			return false;
		}

		private void ShowWarningMessageBox(string message, string caption)
		{
			_dialogService.ShowMessageBox(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
		}

		private static bool FluentLineParser(string line, out string serialNumber)
		{
			serialNumber = string.Empty;
			// This Contains check quickly skips lines that cannot match either regex.
			if (line == null || (!line.Contains("USB:GARLARIO,") && !line.Contains("Setup called for USB - GARLARIO")))
			{
				return false;
			}
			Match match = FluentRegex.Match(line);
			if (!match.Success)
			{
				match = TeMotionRegex.Match(line);
				if (!match.Success)
				{
					return false;
				}
			}
			serialNumber = match.Groups["sn"].Value;
			// For Fluent it is the instrument name, not the number, that decides whether the
			// number is real.
			if (IsRealSerialNumber(match.Groups["name"].Value))
			{
				return true;
			}
			// A match whose name is neither MYRIUS nor FLUENT still sets serialNumber but returns
			// false, so scanning continues. Each later such match overwrites this field.
			_simulationSerialNumber = serialNumber;
			return false;
		}

		private static bool UniversalLineParser(string line, out string serialNumber)
		{
			serialNumber = string.Empty;
			if (line == null)
			{
				return false;
			}
			// The MapBase pattern is tried before the plain Instrument SN pattern. The first match
			// is accepted, with no check for a simulation number.
			List<Regex> list = new List<Regex>
			{
				UniversalRegexWithMapBase,
				UniversalRegexWithoutMapBase
			};
			foreach (Regex item in list)
			{
				Match match = item.Match(line);
				if (match.Success)
				{
					serialNumber = match.Groups["sn"].Value;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For EVO the id is the serial number, and only 106 is rejected. For every other platform
		/// the id is the instrument name and must be MYRIUS or FLUENT. An empty or whitespace id is
		/// never real.
		/// </summary>
		private static bool IsRealSerialNumber(string id)
		{
			if (string.IsNullOrWhiteSpace(id))
			{
				return false;
			}
			if (_selectedPlatform == "EVO")
			{
				return id != EVO_SIMULATION_SERIAL_NUMBER;
			}
			return id == "MYRIUS" || id == "FLUENT";
		}

		/// <summary>
		/// Reads the temp copy as UTF-8 and lets other processes keep writing to it. Lines are
		/// scanned from last to first, as in GenericPreParser. If the file cannot be opened the
		/// result is false, and cancellation throws up to FindRealSerialNumberInLogs.
		/// </summary>
		private static bool EvoParser(string logfilePath, out string serialNumber, CancellationToken cToken)
		{
			bool fileOpened;
			bool result = false;
			FileStream fileStream = null;
			serialNumber = string.Empty;
			try
			{
				fileStream = new FileStream(logfilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				fileOpened = true;
			}
			catch
			{
				fileOpened = false;
			}
			if (!fileOpened)
			{
				return false;
			}
			using (StreamReader reader = new StreamReader(fileStream, Encoding.UTF8))
			{
				IEnumerable<string> enumerable = (from r in reader.ReadToEnd().Split('\n')
												  select r).ToList().AsEnumerable().Reverse();
				foreach (string item in (from r in enumerable
										 select r).ToList())
				{
					if (cToken.IsCancellationRequested)
					{
						cToken.ThrowIfCancellationRequested();
					}
					if (EvoLineParser(item, out serialNumber))
					{
						result = true;
						break;
					}
				}
				return result;
			}
		}

		private static bool EvoLineParser(string line, out string serialNumber)
		{
			serialNumber = string.Empty;
			if (line == null)
			{
				return true;
			}
			// Any exception while matching counts as no match.
			try
			{
				Match match = EvoRegex.Match(line);
				if (!match.Success)
				{
					return false;
				}
				serialNumber = match.Groups["sn"].Value;
				if (IsRealSerialNumber(serialNumber))
				{
					return true;
				}
				// A matched response that IsRealSerialNumber rejects is stored as the simulation
				// number, and the backward scan goes on.
				_simulationSerialNumber = serialNumber;
				return false;
			}
			catch
			{
				return false;
			}
		}
	}
}

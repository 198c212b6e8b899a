/*
 * Reads job list and file path settings from an INI file once, in the constructor, and exposes
 * them as read-only properties. The file is scanned line by line. A [FORMATEXTENSION] or [PATHS]
 * header switches on its section, and any other line starting with "[" switches it off. Inside a
 * section, a line whose upper-cased text starts with a known key has its value taken from after
 * the first "=". Settings that are not found stay null.
 */
using System;
using System.IO;

using Garlario.Utilities.Misc;

namespace Garlario.Utilities.SOE
{
	public sealed class SOEPaths
	{
		private const string JOBLIST_FILE_FOLDER_TOKEN	= "JOBLISTFILEFOLDER";
		private const string JOBLIST_FILE_EXTENSION_TOKEN = "JOBLISTFILEEXTN";

		private const string GWL_FILE_PATH_TOKEN		= "GWL_FILE_PATH";
		private const string LGC_TPL_FILE_PATH_TOKEN	= "LGC_TPL_FILE_PATH";
		private const string PLA_FILE_PATH_TOKEN		= "PLA_FILE_PATH";

		private string _iniFileName						= null;

		private string _jobListFileFolder				= null;
		private string _jobListFileExtension			= null;
		private string _gwlFilePath						= null;
		private string _lgcTplFilePath					= null;
		private string _plaFilePath						= null;

		public string IniFileName
		{
			get
			{
				return _iniFileName;
			}
		}

		public string JobListFileFolder
		{
			get
			{
				return _jobListFileFolder;
			}
		}

		public string JobListFileExtension
		{
			get
			{
				return _jobListFileExtension;
			}
		}

		public string GwlFilePath
		{
			get
			{
				return _gwlFilePath;
			}
		}


		public string LgcTplFilePath
		{
			get
			{
				return _lgcTplFilePath;
			}
		}


		public string PlaFilePath
		{
			get
			{
				return _plaFilePath;
			}
		}

		public SOEPaths(string iniFileName)
		{
			_iniFileName = iniFileName;

			bool foundSettingsInFormatExtensionSection = false;
			bool foundPathSection = false;

			using (StreamReader streamReader = new StreamReader(_iniFileName))
			{
				//
				// 1. Reading next line.
				//
				String line = streamReader.ReadLine().TrimEnd(new Char[0]);
				// Header lines are compared with spaces and tabs removed and in upper case, so "[
				// Paths ]" is recognised, while key lines are tested on the line itself.
				String lineWithoutWhitespaces = RemoveWhitespaces(line);

				while (line != null)
				{
					if (lineWithoutWhitespaces.ToUpper() == "[FORMATEXTENSION]")
					{
						foundSettingsInFormatExtensionSection = true;
						foundPathSection = false;
						// The header line is consumed here, so the checks below see the line after
						// it.
						ReadNextLine(streamReader, out line, out lineWithoutWhitespaces);
					}
					else if (lineWithoutWhitespaces.ToUpper() == "[PATHS]")
					{
						foundPathSection = true;
						foundSettingsInFormatExtensionSection = false;
						ReadNextLine(streamReader, out line, out lineWithoutWhitespaces);
					}

					// Only this test ends a section, so keys under any other header are ignored
					// until one of the two headers appears again.
					if			(foundSettingsInFormatExtensionSection && line.StartsWith("[")) foundSettingsInFormatExtensionSection = false;
					else if		(foundPathSection && line.StartsWith("[")) foundPathSection = false;

					//
					// 2. Handling the parameter section as the lines will not be handled.
					// Instead the next line is read.
					//
					if (foundSettingsInFormatExtensionSection)
					{
						// Keys match by prefix and must begin at column 0: "JobListFileFolder =
						// C:\Jobs" matches, but the same line with leading spaces does not.
						if		(line.ToUpper().StartsWith(JOBLIST_FILE_FOLDER_TOKEN))		_jobListFileFolder		= ReadValue(line);
						else if	(line.ToUpper().StartsWith(JOBLIST_FILE_EXTENSION_TOKEN))	_jobListFileExtension	= ReadValue(line);
					}
					else if (foundPathSection)
					{
						if		(line.ToUpper().StartsWith(GWL_FILE_PATH_TOKEN))			_gwlFilePath			= ReadValue(line);
						else if	(line.ToUpper().StartsWith(LGC_TPL_FILE_PATH_TOKEN))		_lgcTplFilePath			= ReadValue(line);
						else if	(line.ToUpper().StartsWith(PLA_FILE_PATH_TOKEN))			_plaFilePath			= ReadValue(line);
					}

					ReadNextLine(streamReader, out line, out lineWithoutWhitespaces);
				}
			}
		}

		private string RemoveWhitespaces(string pStringToProcess)
		{
			string retVal = pStringToProcess.Replace(" ", String.Empty);
			retVal = retVal.Replace(((char) 9).ToString(), String.Empty);
			return retVal;
		}

		private string ReadValue(string line)
		{
			// Without an "=", IndexOf gives -1, so the whole trimmed line is returned.
			return line.Substring(line.IndexOf('=')+1).Trim();
		}

		private void ReadNextLine(StreamReader streamReader, out String line, out String lineWithoutWhitespaces)
		{
			lineWithoutWhitespaces	= null;
			line					= streamReader.ReadLine();
			
			if (line != null)
			{
				// TrimEnd with an empty array strips trailing white space.
				line					= line.TrimEnd(new Char[0]);
				lineWithoutWhitespaces	= RemoveWhitespaces(line);
			}
		}
	}
}

/*
 * Holds EVOware installation settings for the process as one lazily built instance. On the first
 * GetInstance call, the constructor reads three directories from the HKLM registry key and then
 * loads EVOware.xml from the database directory. That order matters because the file path depends
 * on the registry value. XML lookups such as version and UI culture then run XPath against the
 * loaded root. The class can also find, test for or kill a running process named evoware.
 */
using System;
using System.IO;
using System.Xml;

using Microsoft.Win32;


namespace Garlario.Utilities.Misc
{
	public sealed class EvowareBroker
	{
		public static readonly String REGISTRY_EVOWARE					= "SOFTWARE\\Garlario\\Evoware";
		public static readonly String EVOWARE_REGISTRY_BASE				= "SOFTWARE\\Garlario\\Evoware";
		public static readonly String EVOWARE_REGISTRY_PATH				= "Path";
		public static readonly String EVOWARE_REGISTRY_DATABASE_PATH	= "DataPath";
		public static readonly String EVOWARE_REGISTRY_DATA_PATH		= "EVOwareData";
		public static readonly String EVOWARE_REGISTRY_CURRENT_UI_CULTURE = "CurrentUICulture";

		public static readonly String EVOWARE_OUTPUT_DIRECTORY			= "output";

		public const String EVOWARE_UNSPECIFIED_LANGUAGE				= "NONE";

		private string			_evoWareHomeDirectory					= "";
		private string			_evoWareDatabaseDirectory				= "";
		private string			_evoWareDataDirectory					= "";
		private XmlElement		_evoWareXMLRootNode						= null;

		#region Subproperties

		public string EvowareHomeDirectory
		{
			get
			{
				return _evoWareHomeDirectory;
			}
		}


		public string EvowareOutputDirectory
		{
			get
			{
				// The data directory is used as read, unlike the other two paths; a data path of
				// C:\Data gives C:\Data\output\ with a trailing separator.
				return Path.Combine(_evoWareDataDirectory, EVOWARE_OUTPUT_DIRECTORY) + System.IO.Path.DirectorySeparatorChar;
			}
		}

		public string EvowareDataDirectory
		{
			get
			{
				return _evoWareDataDirectory;
			}
		}

		
		public string EvowareDatabaseDirectory
		{
			get
			{
				return _evoWareDatabaseDirectory;
			}
		}

		
		public string GetXMLSetting(string xPath)
		{
			// The XPath is relative to the document element, so "EVOware/Version" selects an
			// EVOware child of the root.
			return _evoWareXMLRootNode.SelectSingleNode(xPath).InnerText;
		}


		public string EvowareCurrentUICulture
		{
			get
			{
				// Upper-cased first because the switch in GetFullEvowareCurrentUICulture compares
				// case-sensitively; "de" becomes "DE" and then "de-DE".
				string evoWareLanguageStr = GetXMLSetting("EVOware/CurrentUICulture").ToUpper();
				string langStr = GetFullEvowareCurrentUICulture(evoWareLanguageStr);
				return langStr;
			}
		}

		#endregion // Subproperties

		public string GetFullEvowareCurrentUICulture(string evoWareLanguageStr)
		{

			string langStr = evoWareLanguageStr;
			// Every code outside the seven listed languages, NONE included, maps to en-US, so the
			// method never returns its input unchanged.
			switch (evoWareLanguageStr)
			{
				case "DE":
					langStr = "de-DE";
					break;
				case "FR":
					langStr = "fr-FR";
					break;
				case "PT":
					langStr = "pt-PT";
					break;
				case "IT":
					langStr = "it-IT";
					break;
				case "SV":
					langStr = "sv-SE";
					break;
				case "ES":
					langStr = "es-ES";
					break;
				case "EN":
					langStr = "en-US";
					break;
				case EVOWARE_UNSPECIFIED_LANGUAGE:
					langStr = "en-US";
					break;
				default:
					langStr = "en-US";
					break;

			}
			return langStr;
		}


		private static readonly Object _padLockGetInstance	= new Object();
		private static EvowareBroker _instance				= null;

		private EvowareBroker()
		{
			SetPaths();
			ReadEVOwareXML();
		}

		public string GetEvowareVersionValue()
		{
			return GetXMLSetting("EVOware/Version");
		}


		public bool IsEvowareRelease2OrAbove()
		{
			string versionStr = GetEvowareVersionValue();
			// Only a version starting with "1." counts as below release 2: "1.5" gives false,
			// while "2.0", "10.1" or a null value give true.
			if ((versionStr != null) && (versionStr.StartsWith("1.")))
				return false;

			return true;
		}


		public bool IsEvowareRunning()
		{
			bool bRet = (FindEvoware() != null);

			return bRet;
		}


		public bool KillEvoware()
		{
			bool bRet = false;
			System.Diagnostics.Process evowareProc = FindEvoware();
			if (evowareProc != null)
			{
				// Kills only the first matching process found; any further processes with the same
				// name keep running.
				evowareProc.Kill();
				bRet = true;
			}

			return bRet;
		}



		public static EvowareBroker GetInstance()
		{
			if (_instance == null)
			{
                // Double-checked lock: the inner test stops two threads that both saw null from
                // each building an instance.
                lock(_padLockGetInstance)
				{
					if (_instance == null) 
					{
						_instance = new EvowareBroker();
					}
				}
			}
			return _instance;
		}


		private void SetPaths()
		{
            RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_EVOWARE);

			// The home and database paths are made absolute and given a trailing separator, so
			// C:\Evoware becomes C:\Evoware\.
			_evoWareHomeDirectory = key.GetValue(EVOWARE_REGISTRY_PATH).ToString();
			_evoWareHomeDirectory = Path.GetFullPath(_evoWareHomeDirectory);

			if (!_evoWareHomeDirectory.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				_evoWareHomeDirectory += System.IO.Path.DirectorySeparatorChar;


			_evoWareDatabaseDirectory = key.GetValue(EVOWARE_REGISTRY_DATABASE_PATH).ToString();
			_evoWareDatabaseDirectory = Path.GetFullPath(_evoWareDatabaseDirectory);

			if (!_evoWareDatabaseDirectory.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				_evoWareDatabaseDirectory += System.IO.Path.DirectorySeparatorChar;

			_evoWareDataDirectory = key.GetValue(EVOWARE_REGISTRY_DATA_PATH).ToString();
		}

		private void ReadEVOwareXML()
		{
			XmlDocument xmldoc = new XmlDocument();
			
			xmldoc.Load(Path.Combine(_evoWareDatabaseDirectory, "EVOware.xml"));
			_evoWareXMLRootNode = xmldoc.DocumentElement;
		}


		private System.Diagnostics.Process FindEvoware()
		{
			System.Diagnostics.Process retProc = null;

			System.Diagnostics.Process[] procList = System.Diagnostics.Process.GetProcesses();
          
			foreach (System.Diagnostics.Process proc in procList)
			{
				// Process names carry no .exe extension, and the lower-casing makes the match
				// ignore case, so EVOware and evoware both match.
				if ("evoware".Equals(proc.ProcessName.ToLower()))
				{
					retProc = proc;
					break;
				}
			}

			return retProc;
		}

	}
}

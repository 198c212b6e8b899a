using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using FACTSDatabase;
using System.Runtime.InteropServices;
using Garlario.EVOware.Configuration;

namespace EvoInstrument
{
	public class Utility
	{
        /// <summary>
        /// Registry subkeys under LocalMachine read by GetEvoWarePath; the second is read only when
        /// the first is missing.
        /// </summary>
        public const string EvowareKey_SubKey = "Software\\GARLARIO\\Evoware";
        public const string FACTSKey_SubKey = "Software\\GARLARIO\\FACTS";
		public Utility()
		{
		}

		/// <summary>
		/// Empty means not yet resolved; once set, the value is returned for the life of the
		/// process.
		/// </summary>
		static private string g_sAppDataPath = "";

		/// <summary>
		/// Returns true only if the key and the value exist and the value, with sSubDir appended
		/// when one is given, names an existing directory; on every other path sValue stays empty.
		/// The key is closed after reading.
		/// </summary>
		static private bool GetRegDirectory(RegistryKey regRoot, string sRegSubKey, string sValueName, string sSubDir, out string sValue)
		{
			sValue = "";
			RegistryKey keyEVOwareRoot = regRoot.OpenSubKey(sRegSubKey);
			if (keyEVOwareRoot != null)
			{
				object objAppDataPath = keyEVOwareRoot.GetValue(sValueName);
				if (objAppDataPath != null)
				{
					string sAppDataPath = objAppDataPath.ToString();
	                if (sSubDir.Length > 0)
						sAppDataPath = System.IO.Path.Combine(sAppDataPath, sSubDir);
					if (System.IO.Directory.Exists(sAppDataPath))
						sValue = sAppDataPath;
				}
				keyEVOwareRoot.Close();
			}
			return (sValue.Length > 0);
		}

		static public string GetApplicationDataPath()
		{
			if (g_sAppDataPath.Length > 0)
				return g_sAppDataPath;

			string sAppDataPath;

			// Lookup order: EVOwareData for the current user, then for the machine, then the
			// user's and the common AppData folders with GARLARIO\EVOware appended. The first
			// existing folder wins; the fallback is the driver assembly's folder.
			if (GetRegDirectory(Registry.CurrentUser, "Software\\Garlario\\EVOware", "EVOwareData", "", out sAppDataPath))
				g_sAppDataPath = sAppDataPath;
			else if (GetRegDirectory(Registry.LocalMachine, "Software\\Garlario\\EVOware", "EVOwareData", "", out sAppDataPath))
				g_sAppDataPath = sAppDataPath;
			else if (GetRegDirectory(Registry.CurrentUser, "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", "GARLARIO\\EVOware", out sAppDataPath))
				g_sAppDataPath = sAppDataPath;
			else if (GetRegDirectory(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "Common AppData", "GARLARIO\\EVOware", out sAppDataPath))
				g_sAppDataPath = sAppDataPath;
			else
				g_sAppDataPath = Path.GetDirectoryName(GetDriverAssembly().Location);
			return g_sAppDataPath;
		}

		static public string GetIniName()
		{
			// For example, data folder D and assembly file X.dll give D\X.ini.
			return Path.Combine(GetApplicationDataPath(), Path.GetFileNameWithoutExtension(Utility.GetDriverAssembly().Location)) + ".ini";
		}

		static public Assembly GetDriverAssembly()
		{
			return Assembly.GetExecutingAssembly();
		}
		/// <summary>
		/// Returns the integer after the first ';', so "Name(1,2);30" gives 30; empty input or no
		/// ';' gives 0, and non-numeric text after the ';' makes Convert.ToInt32 throw.
		/// </summary>
		static public int GetDauer(String input)
		{
			if (input.Length == 0)
			{
				return 0;
			}
			int index = input.IndexOf(";");
			if (index != -1)
			{
				String res = input.Substring(index + 1, input.Length - index - 1);
				return Convert.ToInt32(res);
			}
			return 0;
		}

		/// <summary>
		/// Counts the parameters between the first '(' and the first ')' as commas plus one, so
		/// "M(a,b,c)" gives 3. Missing or reversed parentheses and an empty "()" give 0, while "M(
		/// )" gives 1.
		/// </summary>
		static public int GetParameterCount(String input)
		{
			if (input.Length == 0)
			{
				return 0;
			}
			int indexOut = input.IndexOf("(");
			int indexIn = input.IndexOf(")");
			if (indexOut == -1 || indexIn == -1 || indexIn < indexOut || indexIn == indexOut + 1)
			{
				return 0;
			}
			else
			{
				String rsltS = input.Substring(indexOut + 1, indexIn - indexOut - 1);
				int count = 1;
				Char[] rsltC = rsltS.ToCharArray();
				foreach (Char c in rsltC)
				{
					if (c == ',')
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Returns the text before the first '('.
		/// </summary>
		static public String GetMacro(String input)
		{
			int index = input.IndexOf("(");
			return input.Substring(0, index);
		}

		/// <summary>
		/// Applies the same tests as GetParameterCount and returns the text inside the parentheses,
		/// or an empty string.
		/// </summary>
		static public String GetAllParameter(String input)
		{
			if (input.Length == 0)
			{
				return "";
			}
			int indexOut = input.IndexOf("(");
			int indexIn = input.IndexOf(")");
			if (indexOut == -1 || indexIn == -1 || indexIn < indexOut || indexIn == indexOut + 1)
			{
				return "";
			}
			else
			{
				return input.Substring(indexOut + 1, indexIn - indexOut - 1);
			}
		}

		/// <summary>
		/// index is 1-based. Splitting into at most index+1 parts leaves any later fields joined in
		/// the last part, so the wanted field stays whole: "a,b,c" with index 2 gives "b". Fewer
		/// fields than index gives null.
		/// </summary>
		static public String GetStringParameter(String input, int index)
		{
			Char[] charBlank = {','};
			String[] parameterArray = null;
			parameterArray = input.Split(charBlank, index + 1);
			if (parameterArray != null && parameterArray.Length >= index)
			{
				return parameterArray[index - 1];
			}
			return null;
		}

		/// <summary>
		/// Reads one value from the XML file under the database subfolder of the data path; a
		/// ConfModifiedException on open is ignored and the value is read anyway.
		/// </summary>
		static private String GetEVOwareXMLValue(String p_name)
		{
			XmlConfiguration configuration = new XmlConfiguration();
			String fileName = Utility.GetApplicationDataPath();
			fileName = Path.Combine(fileName, @"database\EVOware.xml");
			// Open the file if possible
			try
			{
				configuration.Open(fileName);
			}
			catch (ConfModifiedException)
			{
				//ignore if file was modified.
			}
			String value = configuration.GetValue(p_name);
			configuration.Close();
			return value;
		}

		static public String GetDatabasePath()
		{
			return GetEVOwareXMLValue("Database/Path");
		}
		static public String GetDatabaseServer()
		{
			String value = GetEVOwareXMLValue("Database/Server");
			// An empty server setting falls back to "LOCAL".
			if (value.Length == 0)
			{
				value = "LOCAL";
			}
			return value;
		}
		static public String GetSystemName()
		{
			return GetEVOwareXMLValue("Database/System");
		}

		static public String GetDefaultPassword()
		{
			return GetEVOwareXMLValue("Database/Password");
		}

		static public bool GetEvaluateChecksum()
		{
			String value = GetEVOwareXMLValue("EVOware/EvaluateChecksum");
			// Any value other than exactly "0" counts as true.
			if (value != "0")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads Path from the first subkey, or from the second only when the first is absent. It
		/// appends a backslash unless the result is empty or already ends with one, so an empty
		/// result leaves GetTracIni with a bare file name.
		/// </summary>
		static public String GetEvoWarePath()
		{
			String value = "";
            RegistryKey root = Registry.LocalMachine;
            RegistryKey evowareItem = root.OpenSubKey(EvowareKey_SubKey);

            if (evowareItem != null)
            {
                value = evowareItem.GetValue("Path").ToString();
            }
            else
            {
                RegistryKey factsItem = root.OpenSubKey(FACTSKey_SubKey);
                if (factsItem != null)
                {
                    value = factsItem.GetValue("Path").ToString();
                }
            }
			if (value.Length != 0 && !value.Trim().EndsWith("\\"))
			{
				value += "\\";
			}
			return value;
		}
		static public String GetTracIni()
		{
			return GetEvoWarePath() + "TRAC.INI";
		}
		static public String GetSampleClassName()
		{
			// Each call reads the registry and the INI file again; nothing is cached.
			return IniFile.IniReadValue("Dataface", "SampleType", GetTracIni());
		}
		static public String GetLocationClassName()
		{
			return IniFile.IniReadValue("Dataface", "LocationType", GetTracIni());
		}
		static public String GetRackClassName()
		{
			return IniFile.IniReadValue("Dataface", "RackType", GetTracIni());
		}

		/// <summary>
		/// Looks up the named instance and tests it against the sample class from the INI file; a
		/// COMException from the lookup or from the test yields false. The location and rack checks
		/// below follow the same pattern.
		/// </summary>
		static public bool VarIsSample(FACTSDatabase.System l_System, String name)
		{
			try
			{
				Instance instance = l_System.get_Instance(name);
				if (instance.IsOfClass(Utility.GetSampleClassName()))
				{
					return true;
				}
			}
			catch (COMException)
			{}
			return false;
		}
		static public bool ClassIsSample(FACTSDatabase.System l_System, String name)
		{
			try
			{
				Class classS = l_System.get_Class(name);
				if (classS.IsOfClass(Utility.GetSampleClassName()))
				{
					return true;
				}
			}
			catch (COMException)
			{}
			return false;
		}

		static public bool VarIsLocation(FACTSDatabase.System l_System, String name)
		{
			try
			{
				Instance instance = l_System.get_Instance(name);
				if (instance.IsOfClass(Utility.GetLocationClassName()))
				{
					return true;
				}
			}
			catch (COMException)
			{}
			return false;
		}
		static public bool ClassIsLocation(FACTSDatabase.System l_System, String name)
		{
			try
			{
				Class classS = l_System.get_Class(name);
				if (classS.IsOfClass(Utility.GetLocationClassName()))
				{
					return true;
				}
			}
			catch (COMException)
			{}
			return false;
		}

		static public bool VarIsRack(FACTSDatabase.System l_System, String name)
		{
			try
			{
				Instance instance = l_System.get_Instance(name);
				if (instance.IsOfClass(Utility.GetRackClassName()))
				{
					return true;
				}
			}
			catch (COMException)
			{}
			return false;
		}
		static public bool ClassIsRack(FACTSDatabase.System l_System, String name)
		{
			try
			{
				Class classS = l_System.get_Class(name);
				if (classS.IsOfClass(Utility.GetRackClassName()))
				{
					return true;
				}
			}
			catch (COMException)
			{}
			return false;
		}

		/// <summary>
		/// General forms of the checks above, with the class name passed in.
		/// </summary>
		static public bool VarIsClass(FACTSDatabase.System l_System, String varName, String strIsClassName)
		{
			try
			{
				Instance instance = l_System.get_Instance(varName);
				if (instance.IsOfClass(strIsClassName))
				{
					return true;
				}
			}
			catch (COMException)
			{}
			return false;
		}
		
		static public bool ClassIsClass(FACTSDatabase.System l_System, String className, String strIsClassName)
		{
			try
			{
				Class classS = l_System.get_Class(className);
				if (classS.IsOfClass(strIsClassName))
				{
					return true;
				}
			}
			catch (COMException)
			{}
			return false;
		}

		static public String GetSystemPassword()
		{
			String systemPassword;
			systemPassword = "System";
			return systemPassword;
		}
		/// <summary>
		/// Logs on with the fixed account and GetSystemPassword and returns that user's ID; -1
		/// means l_System was null or the logon raised a COMException.
		/// </summary>
		static public int GetSystemUserID(FACTSDatabase.System l_System)
		{
			int id = -1;
			if (l_System != null)
			{
				try
				{
					User l_User = l_System.Logon("System", GetSystemPassword(), 0);  //Access FACTS as System initially is a must
					id = l_User.ID;
				}
				catch (COMException)
				{}
			}
			return id;
		}
	}
}

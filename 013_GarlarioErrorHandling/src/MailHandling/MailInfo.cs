/*
 * Reads the mail settings from an INI file whose folder is found through a value under the HKLM
 * key in EVOWARE_REGISTRY_KEY. Load first locates the file, then reads each setting of the Mail
 * section through the W32Tools helpers into the public fields. A caller must run Load before
 * reading the fields; until then they hold 0 and empty strings.
 */
using System.IO;
using Microsoft.Win32;

namespace Garlario.ErrorHandling.MailHandling
{
    /// <summary>
    /// The mail settings of the EVOware setup, read from section [Mail] of
    /// &lt;EVOwareData&gt;\database\EVOware.ini: MailType (1 = MAPI, 2 = SMTP), Email, Server, User,
    /// Password. Missing settings leave MailType 0 (no mail).
    /// </summary>
    internal class MailInfo
    {
        private const string EVOWARE_REGISTRY_KEY = @"SOFTWARE\Garlario\EVOware";
        private const string SECTION = "Mail";

        public int nMailType;
        public string strEmail = string.Empty;
        public string strServer = string.Empty;
        public string strUser = string.Empty;
        public string strPwd = string.Empty;

        public void Load()
        {
            string iniFile = GetIniFile();
            // With no registry key, no value or no file, Load returns early and every field keeps
            // its initial value.
            if (iniFile == null || !File.Exists(iniFile))
            {
                return;
            }
            nMailType = W32Tools.GetInt(SECTION, "MailType", 0, iniFile);
            W32Tools.GetString(SECTION, "Email", string.Empty, ref strEmail, iniFile);
            W32Tools.GetString(SECTION, "Server", string.Empty, ref strServer, iniFile);
            W32Tools.GetString(SECTION, "User", string.Empty, ref strUser, iniFile);
            W32Tools.GetString(SECTION, "Password", string.Empty, ref strPwd, iniFile);
        }

        private static string GetIniFile()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(EVOWARE_REGISTRY_KEY))
            {
                // A missing key gives a null dataPath, so both a missing key and a missing value
                // lead to null.
                object dataPath = key == null ? null : key.GetValue("EVOwareData");
                // Path.Combine adds a separator only when one is missing, so a data path with or
                // without a trailing backslash gives the same file path.
                return dataPath == null ? null : Path.Combine(Path.Combine(dataPath.ToString(), "database"), "EVOware.ini");
            }
        }
    }
}

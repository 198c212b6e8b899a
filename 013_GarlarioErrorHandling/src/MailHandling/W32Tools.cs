/*
 * Reads and writes INI-style settings files through the Win32 private-profile functions in
 * kernel32, called via P/Invoke. The public static helpers wrap these calls with fixed buffers:
 * GetString and GetInt read one entry, GetAsciiString reads one entry through the ANSI entry point
 * using byte arrays built by GetAB, and GetSection splits a whole section into a list.
 * WriteString, WriteInt and DeleteSection pass data back to the file. The int-typed overloads let
 * a zero go where the API takes a null pointer.
 */
using System;
using System.Collections.Generic;
using System.Text;

//dll-import
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace Garlario.ErrorHandling.MailHandling
{
    /// <summary>
    /// Class to read values from settingsfile.
    /// </summary>
    internal class W32Tools
    {
        //Core Win32 API

        [DllImport("Kernel32.dll", EntryPoint = "GetPrivateProfileStringA", CharSet = CharSet.Auto)]
        private static extern uint GetPrivateProfileStringA(byte[] section, byte[] entry, byte[] def, byte[] dest, uint maxchar, byte[] filename);

        [DllImport("Kernel32.dll", EntryPoint = "GetPrivateProfileStringW", CharSet = CharSet.Auto)]
        private static extern uint GetPrivateProfileStringW(string section, string entry, string def, StringBuilder dest, uint maxchar, string filename);

        [DllImport("Kernel32.dll", EntryPoint = "GetPrivateProfileStringW", CharSet = CharSet.Auto)]
        private static extern uint GetPrivateProfileStringW(string section, int dummy0, int dummy1, StringBuilder dest, uint maxchar, string filename);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileSection")]
        private static extern int GetPrivateProfileSection(string section, byte[] retVal, int size, string filePath);

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(string section, string entry, string data, string filename);

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(string section, int a, int b, string filename);

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(string section, string entry, int b, string filename);
        #region GET****
        public static bool GetString(string Section, string Entry, string def, ref string dest, string filename)
        {
            try
            {
                StringBuilder destinatie = new StringBuilder(500);
                // The call gets a limit of 499 characters, one less than the builder's capacity,
                // so the result and its terminating null fit in 500.
                GetPrivateProfileStringW(Section, Entry, def, destinatie, 499, filename);
                dest = destinatie.ToString();
            }
            catch (Exception)
            {
                // On an exception the default is returned. The method returns true on both paths,
                // so callers learn nothing from the return value.
                dest = def;
            }

            return true;
        }

        public static bool GetAsciiString(string Section, string Entry, string def, ref byte[] dest, string filename)
        {
            try
            {
                byte[] sec = GetAB(Section);
                byte[] ent = GetAB(Entry);
                byte[] def2 = GetAB(def);
                byte[] fil = GetAB(filename);
                byte[] des = new byte[500];
                // All four byte arrays come from GetAB, so each is a null-terminated single-byte
                // string in a 500-byte buffer. The result stays in that buffer, up to its first
                // zero byte.
                GetPrivateProfileStringA(sec, ent, def2, des, 499, fil);
                dest = des;
            }
            catch (Exception)
            {
                dest = null;
            }

            return true;
        }

        private static byte[] GetAB(string txt)
        {
            byte[] res = new byte[500];
            int i = 0;
            // Only the low byte of each character is kept, so U+0141 becomes 0x41 and ASCII text
            // passes through unchanged.
            for (; i < txt.Length; i++)
                res[i] = (byte)(txt[i] & 0x00FF);

            res[i] = 0;
            return res;
        }

        public static int GetInt(string Section, string Entry, int def, string filename)
        {
            try
            {
                StringBuilder destinatie = new StringBuilder(500);
                // The default is handed over as text, so a missing entry parses back to def. Text
                // that int.Parse rejects also falls through to def below.
                GetPrivateProfileStringW(Section, Entry, def.ToString(), destinatie, 499, filename);
                string rtn = destinatie.ToString();
                return int.Parse(rtn);
            }
            catch (Exception)
            {
            }
            return def;
        }
        public static StringCollection GetSection(string Section, string FileName)
        {
            StringCollection al = new StringCollection();
            byte[] retVal = new byte[32 * 1024];
            int records = 0;

            // The API returns how many characters it copied. The buffer holds null-separated
            // "key=value" strings, so the loop below splits them on zero bytes.
            records = GetPrivateProfileSection(Section, retVal, retVal.GetUpperBound(0), FileName);
            if (records > 0)
            {
                StringBuilder line = new StringBuilder();
                for (int i = 0; i < records; i++)
                {
                    if (retVal[i] != 0)
                    {
                        // Each byte is widened to a char, so bytes above 0x7F map to the matching
                        // Latin-1 characters.
                        line.Append((char)retVal[i]);
                    }
                    else
                    {
                        //end of element
                        if (line.Length > 0)
                        {
                            string str = line.ToString();
                            // An entry with an empty value is reduced to its key, so "Name="
                            // becomes "Name".
                            if (str.EndsWith("="))
                            {
                                //Remove trailing = -Entries
                                str = str.Remove(str.Length - 1, 1);
                            }
                            al.Add(str);
                            line = new StringBuilder();
                        }
                    }
                }
            }
            return al;
        }

        public static void DeleteSection(string Section, string FileName)
        {
            // Both zeros are marshalled where the API expects the entry and value strings. Under
            // Win32 rules, a null entry name removes the whole section.
            WritePrivateProfileString(Section, 0, 0, FileName);
        }
        #endregion GET****
        #region WRITE****
        public static int WriteString(string Section, string Entry, string Data, string FileName)
        {
            // A null value goes through the int overload as a zero pointer, which Win32 treats as
            // a request to delete the entry.
            if (Data == null)
                return WritePrivateProfileString(Section, Entry, 0, FileName);
            return WritePrivateProfileString(Section, Entry, Data, FileName);
        }
        public static int WriteInt(string Section, string Entry, int Value, string FileName)
        {
            // The value is stored as its decimal text, which GetInt can parse back.
            string data = Value.ToString();
            return WritePrivateProfileString(Section, Entry, data, FileName);
        }
        #endregion WRITE****
    }



}

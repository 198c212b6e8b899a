/*
 * Wraps the Win32 GetPrivateProfileStringW call to read one string entry from a section of an
 * INI-style file. GetString rejects a null entry or dest, reads into a fixed buffer and falls back
 * to def if the call throws. It returns true in every case that gets past the argument checks.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    internal static class W32Tools
    {
        /// <summary>
        /// With CharSet.Auto, strings are marshaled as Unicode on current Windows, matching the W
        /// entry point.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        internal static extern uint GetPrivateProfileStringW(string section, string entry, string def,
            StringBuilder dest, uint maxchar, string filename);

        internal static bool GetString(string section, string entry, string def, ref string dest,
            string filename)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            if (dest == null)
            {
                throw new ArgumentNullException("dest");
            }

            try
            {
                // The buffer size limit of 500 characters is somewhat arbitrary. 
                StringBuilder local = new StringBuilder(500);
                // Capacity is 500, so 499 is passed as the limit and longer values come back cut
                // short.
                GetPrivateProfileStringW(section, entry, def, local, (uint) (local.Capacity - 1), filename);
                dest = local.ToString();
            }
            catch (Exception)
            {
                // Only an exception from the call reaches here; a missing entry is handled by the
                // call itself through def.
                dest = def;
            }

            return true;
        }
    }
}

using System;
using System.IO;

namespace Garlario.UserManagement
{
    /// <summary>
    /// A login an application has deposited for others to take over: a file named after the
    /// deposit in %ProgramData%\Garlario\UserManagement\Deposits, holding the user name on its
    /// first line.
    /// </summary>
    public static class LoginDeposit
    {
        public static string DepositDirectory
        {
            get
            {
                return Path.Combine(Path.Combine(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario"), "UserManagement"), "Deposits");
            }
        }

        /// <summary>
        /// Returns the deposited user name, or null when nothing is deposited under the name.
        /// </summary>
        public static string Read(string depositName)
        {
            string file = Path.Combine(DepositDirectory, depositName);
            if (!File.Exists(file))
            {
                return null;
            }
            using (StreamReader reader = new StreamReader(file))
            {
                string userName = reader.ReadLine();
                return string.IsNullOrEmpty(userName) ? null : userName.Trim();
            }
        }

        public static void Remove(string depositName)
        {
            File.Delete(Path.Combine(DepositDirectory, depositName));
        }
    }
}

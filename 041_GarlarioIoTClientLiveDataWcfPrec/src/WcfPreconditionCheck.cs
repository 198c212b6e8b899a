/*
 * Answers two machine checks from Windows service states, the 32-bit local-machine registry view
 * and the file system. The service check runs at most two passes, sleeping four seconds after each
 * pass that finds the service active. The driver check returns early when the MyControl key
 * exists.
 */
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;

namespace Garlario.IoT.Client.LiveData.WcfPreconditionCheck
{
    /// <summary>
    /// Checks for preconditions needed for live data connection to work properly.
    /// </summary>
    public class WcfPreconditionCheck : IWcfPreconditionCheck
    {
        public bool CommonNotificationServiceIsRunning()
        {
            bool serviceIsInFunction;
            // Counter caps the loop at two passes: an inactive service ends it after one pass, and
            // an active one is looked up again once.
            var counter = 0;
            do
            {
                var teldaraServices = ServiceController
                    .GetServices()
                    .Where(s => s.ServiceName == "Garlario Common Notification Service 2.0")
                    .ToList();
                // Any status other than Stopped or Paused counts as active, pending states
                // included.
                serviceIsInFunction = teldaraServices.Any(
                    serviceController => 
                        serviceController.Status != ServiceControllerStatus.Stopped 
                        && serviceController.Status != ServiceControllerStatus.Paused);
                foreach (var teldaraService in teldaraServices)
                {
                    teldaraService.Close();
                }

                counter++;
                // The sleep also follows the second pass, so a service found active both times
                // delays the return by about 8 seconds.
                if (serviceIsInFunction)
                {
                    Thread.Sleep(4000);
                }
            } while (serviceIsInFunction && counter<2);

            return serviceIsInFunction;
        }

        public bool TeldaraDriverForEvoIsMissing()
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (var myControlKey = baseKey.OpenSubKey("SOFTWARE\\Garlario\\MyControl"))
                {
                    // An existing MyControl key makes the answer false whatever the Evoware key
                    // holds.
                    if (myControlKey != null)
                    {
                        myControlKey.Close();
                        return false;
                    }
                }

                using (var evowareKey = baseKey.OpenSubKey("SOFTWARE\\Garlario\\Evoware"))
                {
                    if (evowareKey == null)
                    {
                        return false;
                    }

                    var evowarePath = evowareKey.GetValue("Path").ToString();
                    evowareKey.Close();
                    // A Path value of C:\Evo is checked as C:\Evo\Drivers\TELDARA\Te-TELDARA.exe.
                    return !File.Exists(Path.Combine(evowarePath, "Drivers", "TELDARA", "Te-TELDARA.exe"));
                }
            }
        }
    }
}

// Stand-in for EVOware (see EvowareHost): loads the TELDARA driver and lets a tester play the
// host's part from the console.
using System;
using System.IO;
using System.Text;
using EvoInstrument;
using Garlario.MCS.CommonMessages;
using Garlario.MCS.Messages.Standard.EVOware.Error.Question;

namespace EVOware
{
    public static class Program
    {
        /// <summary>
        /// EVOware.exe [driver.dll [ProgId [driver.ini]]]; then commands on stdin:
        ///   notify recipients#... severity channel#... text   - run the SendNotification macro
        ///   macro Name parameter                             - run any macro of the driver
        ///   var name value                                   - set a script variable (pipe)
        ///   beginrun process | endrun | question text | quit
        /// </summary>
        public static int Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string driverPath = args.Length > 0 ? args[0] : Path.Combine(dir, "Garlario.TELDARA.dll");
            string progId = args.Length > 1 ? args[1] : "Garlario.TELDARA.EVOwareAdapter";
            string ini = args.Length > 2 ? args[2] : Path.Combine(dir, "TELDARA.ini");
            string callName = IniFile.IniReadValue("Module", "CallName", ini);

            using (EvowareHost host = new EvowareHost(dir))
            {
                host.MessageReceived += (type, content) => Console.WriteLine("<- " + type + ": " + content);
                host.LoadDriver(driverPath, progId, ini);
                Console.WriteLine("EVOware stand-in: driver " + progId + " loaded as " + callName);
                int pid = 64535;
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Trim().Split(new char[] { ' ' }, 2);
                    string rest = words.Length > 1 ? words[1] : "";
                    switch (words[0])
                    {
                        case "notify":
                            string[] n = rest.Split(new char[] { ' ' }, 4);
                            string parameter = n[0] + "*" + n[3] + "*" + n[1] + "*" + n[2];
                            host.ExecuteMacro(callName, "SendNotification", Convert.ToBase64String(Encoding.UTF8.GetBytes(parameter)), ++pid);
                            break;
                        case "macro":
                            string[] m = rest.Split(new char[] { ' ' }, 2);
                            host.ExecuteMacro(callName, m[0], m.Length > 1 ? m[1] : "", ++pid);
                            break;
                        case "var":
                            string[] v = rest.Split(new char[] { ' ' }, 2);
                            lock (host.Variables)
                                host.Variables[v[0]] = v[1];
                            break;
                        case "beginrun":
                            new BeginRun(rest, rest).Send();
                            break;
                        case "endrun":
                            new EndRun().Send();
                            break;
                        case "question":
                            new DoorLock(new EVOApiErrorMsg.XmlMsgDoorLockError(rest, "Switch lock", "Help", "Cancel")).Send();
                            break;
                        case "quit":
                            return 0;
                    }
                }
            }
            return 0;
        }
    }
}

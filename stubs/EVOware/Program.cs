// Stand-in for EVOware (see EvowareHost): loads the TELDARA driver and lets a tester play the
// host's part from the console.
using System;
using System.IO;
using System.Text;
using EVOApiErrorMsg;
using EvoInstrument;
using Garlario.MCS.CommonMessages;
using Garlario.MCS.Messages.Standard.EVOware.Error.Answer;
using Garlario.MCS.Messages.Standard.EVOware.Error.Question;

namespace EVOware
{
    public static class Program
    {
        /// <summary>
        /// EVOware.exe [-b] [-u user] [driver.dll [ProgId [driver.ini]]]: -b starts EVOware standard,
        /// else EVOware plus; -u logs the user in. Then commands on stdin:
        ///   notify recipients#... severity channel#... text   - run the SendNotification macro
        ///   macro Name parameter                             - run any macro of the driver
        ///   post Type content                                - post a message to the driver
        ///   var name value                                   - set a script variable (pipe)
        ///   beginrun process | endrun | question text | answer Button text | quit
        /// </summary>
        public static int Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            bool standard = false;
            string user = null;
            int first = 0;
            for (; first < args.Length && args[first].StartsWith("-"); first++)
            {
                if (args[first] == "-b")
                    standard = true;
                else if (args[first] == "-u")
                    user = args[++first];
            }
            string driverPath = args.Length > first ? args[first] : Path.Combine(dir, "Garlario.TELDARA.dll");
            string progId = args.Length > first + 1 ? args[first + 1] : "Garlario.TELDARA.EVOwareAdapter";
            string ini = args.Length > first + 2 ? args[first + 2] : Path.Combine(dir, "TELDARA.ini");
            string callName = IniFile.IniReadValue("Module", "CallName", ini);
            string uiMode = standard ? "Std" : "Plus";

            using (EvowareHost host = new EvowareHost(dir))
            {
                host.StandardMode = standard;
                if (user != null)
                    host.LogIn(user);
                host.MessageReceived += (type, content) => Console.WriteLine("<- " + type + ": " + content);
                IInstrument driver = host.LoadDriver(driverPath, progId, ini);
                Console.WriteLine("EVOware stand-in: driver " + progId + " loaded as " + callName);
                int pid = 64535;
                string question = "";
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
                        case "post":
                            string[] p = rest.Split(new char[] { ' ' }, 2);
                            host.Post(callName, p[0], p.Length > 1 ? p[1] : "");
                            break;
                        case "var":
                            string[] v = rest.Split(new char[] { ' ' }, 2);
                            lock (host.Variables)
                                host.Variables[v[0]] = v[1];
                            break;
                        case "beginrun":
                            new BeginRun(rest, rest).Send();
                            new EVOwareUIStatus("", "", uiMode + "RunTime_Running").Send();
                            break;
                        case "endrun":
                            new EndRun().Send();
                            new EVOwareUIStatus("", "", uiMode + "RunTime_Finished").Send();
                            break;
                        case "question":
                            DoorLock doorLock = new DoorLock(new XmlMsgDoorLockError(rest, "Switch lock", "Help", "Cancel"));
                            question = doorLock.MsgID;
                            doorLock.Send();
                            break;
                        case "answer":
                            string[] a = rest.Split(new char[] { ' ' }, 2);
                            new Response((ErrorResponseOption)Enum.Parse(typeof(ErrorResponseOption), a[0], true), question, a.Length > 1 ? a[1] : "").Send();
                            break;
                        case "quit":
                            driver.DestroyDriver();
                            return 0;
                    }
                }
            }
            return 0;
        }
    }
}

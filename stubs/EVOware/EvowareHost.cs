// Stand-in for EVOware, the host of the instrument drivers (not available here): it creates a
// driver the way EVOware does (COM object by ProgId, IInstrument.CreateDriver(ini), Attach),
// takes part on the MCS bus as "EVOware" (sends FACTS messages to drivers, runs and error
// questions, receives the drivers' replies), answers the commands of the "EVOware" named pipe
// and deposits the login of its user. Its Scheduler is the stand-in of stubs/Scheduler.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using EvoInstrument;
using Garlario.TELDARA.Global;
using Garlario.UserManagement;
using MCSLib;
using Microsoft.Win32;

namespace EVOware
{
    public class EvowareHost : IReceiveMsg, IDisposable
    {
        public const string Name = "EVOware";

        private readonly MsgSrvClass _mcs = new MsgSrvClass();
        private LogOnCookie _cookie;
        private NamedPipeServerStream _pipe;
        private Thread _pipeThread;
        private volatile bool _stopped;

        /// <summary>Values of the script variables the pipe command GetVariable returns.</summary>
        public readonly Dictionary<string, string> Variables = new Dictionary<string, string>();
        /// <summary>Serial number the pipe command COMMAND;M1RFV2 returns.</summary>
        public string InstrumentSerialNumber = "705000123";
        /// <summary>EVOware standard (true) or plus (false), the mode the pipe command GetModeAtStartup returns.</summary>
        public bool StandardMode;
        /// <summary>Messages the host received on the MCS bus: type and content.</summary>
        public readonly List<KeyValuePair<string, string>> Received = new List<KeyValuePair<string, string>>();
        public event Action<string, string> MessageReceived;

        /// <summary>
        /// Registers the EVOware installation folder (with database\EVOware.xml) as the EVOware
        /// setup does, logs on to the MCS and opens the pipe (unless answerPipe is false).
        /// </summary>
        public EvowareHost(string homeDirectory, bool answerPipe = true)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Garlario\Evoware"))
            {
                key.SetValue("Path", homeDirectory);
                key.SetValue("DataPath", Path.Combine(homeDirectory, "database"));
                key.SetValue("EVOwareData", homeDirectory);
            }
            _cookie = _mcs.LogOn(Name, this);
            if (!answerPipe)
                return;
            _pipe = new NamedPipeServerStream(Name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte);
            _pipeThread = new Thread(ServePipe);
            _pipeThread.IsBackground = true;
            _pipeThread.Start();
        }

        /// <summary>Creates the driver registered under the ProgId, as EVOware creates its COM object.</summary>
        public IInstrument LoadDriver(string assemblyPath, string progId, string iniFile)
        {
            foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
            {
                ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                if (attribute != null && attribute.Value == progId)
                {
                    IInstrument driver = (IInstrument)Activator.CreateInstance(type);
                    driver.CreateDriver(iniFile);
                    driver.Attach();
                    return driver;
                }
            }
            throw new ArgumentException("No driver with ProgId " + progId + " in " + assemblyPath);
        }

        /// <summary>Logs the user in: deposits the login for the applications that take it over.</summary>
        public void LogIn(string user)
        {
            Directory.CreateDirectory(LoginDeposit.DepositDirectory);
            File.WriteAllText(Path.Combine(LoginDeposit.DepositDirectory, Constants.UMS_DEPOSITNAME), user);
        }

        /// <summary>Runs a macro of a driver, as a script line does: FACTS_ModuleExecuteMacro to the driver's call name.</summary>
        public void ExecuteMacro(string callName, string macro, string parameter, int pid)
        {
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            writer.WriteStartElement("FACTS_ModuleExecuteMacro");
            writer.WriteElementString("ExecutionString", macro + "(" + XmlMsgBase.ConvertStringToParameterString(parameter) + ")");
            writer.WriteElementString("PID", pid.ToString());
            writer.WriteElementString("Duration", "0");
            writer.WriteElementString("ProcessName", "");
            writer.WriteElementString("ProcessID", pid.ToString());
            writer.WriteElementString("MacroID", "");
            writer.WriteEndElement();
            writer.Close();
            Post(callName, "FACTS_ModuleExecuteMacro", text.ToString());
        }

        /// <summary>Posts a FACTS message to a driver.</summary>
        public void Post(string receiver, string type, string content)
        {
            _mcs.PostMessage(_cookie.PartnerID, receiver, type, content, XmlMsgConst.MG_FACTSInfo, XmlMsgConst.SG_FACTSModule, null, 0, 0, 0);
        }

        public void OnMsg(int msgId, string type, string value, string group, string sender, string senderGroup, string receiver, DateTime timestamp)
        {
            lock (Received)
            {
                Received.Add(new KeyValuePair<string, string>(type, value));
                Monitor.PulseAll(Received);
            }
            Action<string, string> handler = MessageReceived;
            if (handler != null)
                handler(type, value);
        }

        /// <summary>Waits until a message of the type has been received; returns its content or null.</summary>
        public string WaitFor(string type, int timeoutMs)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (Received)
            {
                while (true)
                {
                    foreach (KeyValuePair<string, string> message in Received)
                        if (message.Key == type)
                            return message.Value;
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(Received, left))
                        return null;
                }
            }
        }

        private void ServePipe()
        {
            while (!_stopped)
            {
                try
                {
                    _pipe.WaitForConnection();
                    StringBuilder command = new StringBuilder();
                    int b;
                    while ((b = _pipe.ReadByte()) >= 0)
                    {
                        if (b != 0)
                        {
                            command.Append((char)b);
                            continue;
                        }
                        byte[] reply = Encoding.Default.GetBytes(Answer(command.ToString()) + "\0");
                        _pipe.Write(reply, 0, reply.Length);
                        _pipe.Flush();
                        command.Length = 0;
                    }
                    _pipe.Disconnect();
                }
                catch (Exception)
                {
                    if (_stopped)
                        return;
                    _pipe.Dispose();
                    _pipe = new NamedPipeServerStream(Name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte);
                }
            }
        }

        /// <summary>Answer of EVOware to a pipe command: "0;values" on success, "1" otherwise.</summary>
        public string Answer(string command)
        {
            string[] parts = command.Split(';');
            switch (parts[0])
            {
                case "GetVariable":
                    string value;
                    lock (Variables)
                        return Variables.TryGetValue(parts[1], out value) ? "0;" + value : "1";
                case "COMMAND":
                    return parts.Length > 1 && parts[1] == "M1RFV2" ? "0;" + InstrumentSerialNumber : "1";
                case "GET_VERSION":
                    return "0;Version 2, 8;STD";
                case "GetModeAtStartup":
                    return StandardMode ? "0;0" : "0;1";
                case "IsStartupReady":
                    return "0;1";
                default:
                    return "1";
            }
        }

        public void Dispose()
        {
            _stopped = true;
            _mcs.LogOff(ref _cookie);
            if (_pipe != null)
                _pipe.Dispose();
        }
    }
}

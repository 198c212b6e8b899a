// Stand-in for EVOware's Scheduler, the COM server behind the SCHEDULERLib interop (008), which
// is a part of the host and not available here. It is built as SCHEDULERLib and placed beside
// EVOware.exe in place of the interop, so `new MainClass()` creates it in process. It plans the
// runs of the host: it follows the MCS bus, where a BeginRun starts a process named after the
// run's process and the EndRun that follows terminates it. Only the members 009 and 012 reach
// are here (SchedulerProphet's plan snapshot has no caller); enum values are those of the interop.
using System;
using System.Collections.Generic;
using System.Xml;
using MCSLib;

namespace SCHEDULERLib
{
    public enum SC_PlannerError
    {
        PE_NOERROR = 0,
    }

    public enum SC_PlannerStatus
    {
        SCC_PlannerStatus_Running = 256,
        PLSTA_PlanComplete = 2048,
    }

    public enum SC_ProcessStatus
    {
        PRSTA_ES_Running = 1,
        PRSTA_ES_Terminated = 2,
    }

    public struct SProcessInfo
    {
        public string Name;
        public short PID;
        public SC_ProcessStatus Status;
    }

    public delegate void _IPlannerEvents_PlanChangedEventHandler(DateTime CurrentTime, DateTime ExpectedDuration, int Progress);

    public interface _IPlannerEvents_Event
    {
        event _IPlannerEvents_PlanChangedEventHandler PlanChanged;
    }

    public interface IPlanner
    {
        /// <summary>All processes of the plan when All is nonzero, else those not terminated.</summary>
        SProcessInfo[] GetProcesses(int All);
        SC_PlannerStatus Status { get; }
        SC_PlannerError PlannerError { get; }
    }

    public interface Planner : IPlanner, _IPlannerEvents_Event
    {
    }

    public interface ILoader
    {
    }

    public interface Loader : ILoader
    {
    }

    public interface IMain
    {
        Loader GetLoader();
        Planner GetPlanner();
    }

    public interface Main : IMain
    {
    }

    /// <summary>The Scheduler's entry object; every instance hands out the one planner of the process.</summary>
    public class MainClass : Main
    {
        public Loader GetLoader()
        {
            return new LoaderClass();
        }

        public Planner GetPlanner()
        {
            return PlannerClass.Instance;
        }
    }

    public class LoaderClass : Loader
    {
    }

    public class PlannerClass : Planner, IReceiveMsg
    {
        internal static readonly PlannerClass Instance = new PlannerClass();

        private readonly List<SProcessInfo> _processes = new List<SProcessInfo>();
        private short _lastPid;
        private DateTime _runStart;

        public event _IPlannerEvents_PlanChangedEventHandler PlanChanged;

        private PlannerClass()
        {
            MsgSrvClass bus = new MsgSrvClass();
            LogOnCookie cookie = bus.LogOn("Scheduler", this);
            bus.Subscribe(cookie.PartnerID, "BeginRun", "", "", "", "", "", 0);
            bus.Subscribe(cookie.PartnerID, "EndRun", "", "", "", "", "", 0);
        }

        public SProcessInfo[] GetProcesses(int All)
        {
            lock (_processes)
                return _processes.FindAll(p => All != 0 || p.Status != SC_ProcessStatus.PRSTA_ES_Terminated).ToArray();
        }

        public SC_PlannerStatus Status
        {
            get
            {
                lock (_processes)
                    return _processes.Exists(p => p.Status == SC_ProcessStatus.PRSTA_ES_Running)
                        ? SC_PlannerStatus.SCC_PlannerStatus_Running : SC_PlannerStatus.PLSTA_PlanComplete;
            }
        }

        public SC_PlannerError PlannerError
        {
            get { return SC_PlannerError.PE_NOERROR; }
        }

        /// <summary>
        /// A BeginRun makes a new plan: terminated processes leave it and the run's process starts.
        /// An EndRun terminates the running processes.
        /// </summary>
        public void OnMsg(int MsgID, string MsgType, string MsgValue, string MsgGroup, string Sender, string SenderGroup, string Receiver, DateTime Timestamp)
        {
            int progress = 100;
            lock (_processes)
            {
                if (MsgType == "BeginRun")
                {
                    XmlDocument message = new XmlDocument();
                    message.LoadXml(MsgValue);
                    XmlNode name = message.SelectSingleNode("/BeginRun/Header/ProcessName");
                    _processes.RemoveAll(p => p.Status == SC_ProcessStatus.PRSTA_ES_Terminated);
                    SProcessInfo process = new SProcessInfo();
                    process.Name = name == null ? string.Empty : name.InnerText;
                    process.PID = ++_lastPid;
                    process.Status = SC_ProcessStatus.PRSTA_ES_Running;
                    _processes.Add(process);
                    _runStart = Timestamp;
                    progress = 0;
                }
                else
                {
                    for (int i = 0; i < _processes.Count; i++)
                    {
                        SProcessInfo process = _processes[i];
                        process.Status = SC_ProcessStatus.PRSTA_ES_Terminated;
                        _processes[i] = process;
                    }
                }
            }
            _IPlannerEvents_PlanChangedEventHandler handler = PlanChanged;
            if (handler != null)
                handler(Timestamp, DateTime.MinValue + (Timestamp - _runStart), progress);
        }
    }
}

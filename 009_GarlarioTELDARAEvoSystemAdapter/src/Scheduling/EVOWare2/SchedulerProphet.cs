using System;
using System.Collections.Generic;
using System.IO;
using SCHEDULERLib;
using Garlario.LoggerWrapper;

namespace Garlario.TELDARA.EvoSystemAdapter.Scheduling.EVOWare2
{
  /// <summary>
  /// This class can be used to 'query' the Evoware scheduler for a list of processes
  /// that are either in pause or running state.
  /// Instances of this class also try to clean all temporary data that have been made
  /// available by the processes that were scanned.
  /// </summary>
  public class SchedulerProphet
  {
    #region private fields

    /// <summary>
    /// Internal object that abstracts the polling process.
    /// </summary>
    private SCHEDULERLib.Main _sMain;

    /// <summary>
    /// This is the scheduler pole until Evoware version 2.2. It will remain
    /// null for 2.1 Evoware systems.
    /// </summary>
    private SCHEDULERLib.Planner _sPlanner;

    #endregion

    #region Public properties

    /// <summary>
    /// The workspace for components that need to be able to pole the
    /// planner for process plans from time to time (e.g. CCP Dispatcher).
    /// </summary>
    public SCHEDULERLib.Planner SPlanner
    {
      get
      {
        return _sPlanner;
      }
    }

    /// <summary>
    /// A snapshot of the plan acquired from the scheduler by processing
    /// any scheduler plan.
    /// </summary>
    private SchedulerSnapshot _snapShot = null;

    #endregion

    /// <summary>
    /// Default Constructor. Assignes created instance to internal object for further
    /// query progressing.
    /// </summary>
    public SchedulerProphet()
    {
      _sMain = new MainClass();
      // GetPlanner is called once here; if it fails the constructor throws and no instance exists,
      // so ScanProcesses only rebuilds a null pair when a field is cleared elsewhere.
      _sPlanner = _sMain.GetPlanner();
    }
    
    /// <summary>
    /// Queries Evoware scheduler for all available processes.
    /// </summary>
    /// <returns>List with available processes.</returns>
    public List<SProcess> GetSchedulerProcessInformation()
    {
      List<SProcess> result = new List<SProcess>();  // prepare return value
      // The scheduler takes a show mask, not an enum, so the literal 1 must stay equal to the
      // numeric value of the not-completed mask constant.
      int showNoneCompletedProcs = 1; //literally the value has to match SCHEDULERLib.SC_ShowProcessStateMask.SCC_TestSP_NotCompleted. 
      SCHEDULERLib.SProcessInfo[] sProcessInfoArray = _sPlanner.GetProcesses(showNoneCompletedProcs);
      // A null array from GetProcesses would throw here, and that exception reaches ScanProcesses'
      // catch, which returns an empty list.
      Log.LogDebug("SProcessInfos:" + sProcessInfoArray.Length);

      foreach (SCHEDULERLib.SProcessInfo processInfo in sProcessInfoArray)
      {
        //parse process name and extract last occurance of path delimiter (PC or linux)
        string processName = Path.GetFileNameWithoutExtension(processInfo.Name);
        // The SProcess constructor throws on an empty name or a negative PID, which aborts the
        // whole query rather than skipping the entry.
        SProcess p = new SProcess(processName, processInfo.PID);
        p.SchedulerState = processInfo.Status; //interesting for conflict resolution
        result.Add(p);
      }
      return result;
    }
    /// <summary>
    /// Queries Evoware scheduler for processes.
    /// </summary>
    /// <returns>List with available processes.</returns>
    public List<SProcess> ScanProcesses()
    {
      List<SProcess> allProcessesOnSchedulerPlan = new List<SProcess>();
      // Any failure, including a failed planner re-creation, is logged and yields an empty list,
      // so callers cannot tell "no processes" from "scheduler unreachable".
      try
      {
        //re-create the instance on failure
        if (_sMain == null || _sPlanner == null)
        {
          _sMain = new SCHEDULERLib.MainClass();
          _sPlanner = _sMain.GetPlanner();
        }

        //here we want to lookup the processes in 2.2 interface planner
        allProcessesOnSchedulerPlan = GetSchedulerProcessInformation();
      }
      catch (Exception x)
      {
        string msg = string.Format(LanguageDependantStrings_Posix.EVO_ESA_011_001, "ScanScheduler()");
        Log.LogError(msg, x);
      }

      return allProcessesOnSchedulerPlan;
    }
       
    /// <summary>
    /// Builds a fresh snapshot by walking the linked list of resources returned by GetPlan,
    /// grouping every booking by "name#runId", and then replaces _snapShot only after the whole
    /// walk completes.
    /// </summary>
    private void ExploreSchedulerInfoWorker()
    {
      SCHEDULERLib.tagComSResources schedulerPlan;

      //for testing we create a new planner
      SCHEDULERLib.Main m = new MainClass();
      SCHEDULERLib.Planner planner = m.GetPlanner();

      //make a new snapshot. It represents the plan when the scanning method has been called.
      DateTime startTime = planner.GetStartTime();
      // Plan time, time slice and start time are read before GetPlan, so the snapshot header
      // describes the planner at the moment scanning began.
      int planTimeMs = planner.GetTime();

      short timeSlice = planner.GetTimeSlice();

      SchedulerSnapshot snapShot = new SchedulerSnapshot(planTimeMs, timeSlice, startTime, (int)planner.Status, 
                                    (int)planner.PlannerError, (planner.Simulation != 0)?(true):(false));

      IntPtr resHandle = IntPtr.Zero;
      SCHEDULERLib.tagComSResources plan;
      planner.GetPlan(out plan);

      // The head of the list is kept separately because plan is overwritten while walking, and the
      // release step needs the first element.
      schedulerPlan = plan;
      
      int numPlans = 0;
      // The head element is always processed, so GetPlan must return at least one resources
      // record; the walk stops when Next is zero.
      do
      {
        //retrieve the 'Next' member of plan as IntPtr
        resHandle = plan.Next;
        numPlans++;

        //create SResources instance to encapsulate all information.
        SResources res = new SResources(plan, timeSlice);

        //iterates over series of SBelegung details for process information each plan item holds within.
        foreach (SBelegung belegung in res.BelegungsList)
        {
          string uniqueProcessIdentifier = belegung.GetUniqueProcessName();
          // Bookings with an empty process name are skipped and never reach any process.
          if (belegung.ProcessName.Length > 0)
          {
            SProcess process;
            //create new or keep existing
            if (!snapShot.NoticedProcessNamesHash.ContainsKey(uniqueProcessIdentifier))
            {
              process = new SProcess(belegung.ProcessName, belegung.ProcessRunId);
              process.IsActive = true;
              snapShot.NoticedProcessNamesHash.Add(uniqueProcessIdentifier, process);
            }
            else
            {
              process = snapShot.NoticedProcessNamesHash[uniqueProcessIdentifier];
            }
            process.BelegungsList.Add(belegung);
          }
        }

        // advance to next element if 'Next' isn't 0 and reevaluate loop condition
        if (resHandle != IntPtr.Zero)
        {
          // Each following element is marshalled from unmanaged memory by its Next pointer; an
          // invalid pointer would fault here.
          plan = (SCHEDULERLib.tagComSResources)System.Runtime.InteropServices.Marshal.PtrToStructure(resHandle, typeof(SCHEDULERLib.tagComSResources));
        }
      }while(resHandle != IntPtr.Zero);
      System.Console.WriteLine(" ### got "+snapShot.NoticedProcessNamesHash.Count+" Processes.");

      // Release happens after all bookings were copied into managed objects, since the walk above
      // reads the same unmanaged records.
      FreeMemoryFromPlan(schedulerPlan);
      _snapShot = snapShot;
    }
   

    private void FreeMemoryFromPlan(SCHEDULERLib.tagComSResources resources)
    {
      try
      {
        IntPtr resHandle = IntPtr.Zero;
        IntPtr belHandle = IntPtr.Zero;

        // The head record is a copy without a native handle; records reached through Next are released by handle.
        do
        {
          IntPtr nextResHandle = resources.Next;
          SCHEDULERLib.tagComSResources nextResources = (nextResHandle != IntPtr.Zero) ? (SCHEDULERLib.tagComSResources)System.Runtime.InteropServices.Marshal.PtrToStructure(nextResHandle, typeof(SCHEDULERLib.tagComSResources)) : resources;

          belHandle = resources.Belegung;
          SCHEDULERLib.tagComSBelegung belegung = (belHandle != IntPtr.Zero) ? (SCHEDULERLib.tagComSBelegung)System.Runtime.InteropServices.Marshal.PtrToStructure(belHandle, typeof(SCHEDULERLib.tagComSBelegung)) : default(SCHEDULERLib.tagComSBelegung);
          while(belHandle != IntPtr.Zero)
          {
            var nextBelHandle = belegung.Next;
            SCHEDULERLib.tagComSBelegung nextBelegung = (nextBelHandle != IntPtr.Zero) ? (SCHEDULERLib.tagComSBelegung)System.Runtime.InteropServices.Marshal.PtrToStructure(nextBelHandle, typeof(SCHEDULERLib.tagComSBelegung)) : belegung;

            if (belegung.Eintrag != String.Empty)
            {
              System.Runtime.InteropServices.Marshal.FreeBSTR(System.Runtime.InteropServices.Marshal.ReadIntPtr(belHandle, (int)System.Runtime.InteropServices.Marshal.OffsetOf(typeof(SCHEDULERLib.tagComSBelegung), "Eintrag")));
              Log.LogDebug("Free Eintrag");
            }

            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(belHandle);
            Log.LogDebug("Free Belegung");

            belHandle = nextBelHandle;
            belegung = nextBelegung;
          }

          if (resHandle != IntPtr.Zero && resources.Name != String.Empty)
          {
            System.Runtime.InteropServices.Marshal.FreeBSTR(System.Runtime.InteropServices.Marshal.ReadIntPtr(resHandle, (int)System.Runtime.InteropServices.Marshal.OffsetOf(typeof(SCHEDULERLib.tagComSResources), "Name")));
            Log.LogDebug("Free Name");
          }
          if (resHandle != IntPtr.Zero && resources.CallName != String.Empty)
          {
            System.Runtime.InteropServices.Marshal.FreeBSTR(System.Runtime.InteropServices.Marshal.ReadIntPtr(resHandle, (int)System.Runtime.InteropServices.Marshal.OffsetOf(typeof(SCHEDULERLib.tagComSResources), "CallName")));
            Log.LogDebug("Free CallName");
          }

          if (resHandle != IntPtr.Zero)
          {
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(resHandle);
            Log.LogDebug("Free Resource");
          }

          resHandle = nextResHandle;
          resources = nextResources;

        } while(resHandle != IntPtr.Zero);
      }
      catch(Exception x)
      {
        Log.LogError("Failed to FreeMemoryFromPlan", x);
      }
    }

    /// <summary>
    /// Merges information of current scheduler state with all known processes. 
    /// Especially the status information wil be updated.
    /// </summary>
    /// <param name="allProcs">A list of processes that have been queried from the scheduler.</param>
    /// <param name="snapShot">The snapshot of the scheduler plan that has been made with the call to
    /// 'ScanProcesses()'</param>
    private void MergeWithKnownProcesses(List<SProcess> allProcs, SchedulerSnapshot snapShot)
    {
      //contains all processes found with 'GetProcesses'. It might comprise items that haven't been
      //spotted with the plan, too.
      List<SProcess> toAdd = new List<SProcess>(allProcs.Count);
      // Processes found in the plan get the scheduler's state copied on; those not in the plan are
      // collected and added afterwards so the dictionary is not changed while looked up.
      foreach (SProcess p in allProcs)
      {
        string uniqueProcessIdentifier = p.GetUniqueProcessName();
        if (!snapShot.NoticedProcessNamesHash.ContainsKey(p.GetUniqueProcessName()))
        {
          //keep items for later addition
          toAdd.Add(p);
        }
        else
        {
          Console.WriteLine(" Acquired SState "+p.SchedulerState+" for "+p.GetUniqueProcessName());
          //apply process process state to those SProcs that eventually have been found by scanning a plan, too.
          snapShot.NoticedProcessNamesHash[uniqueProcessIdentifier].SchedulerState = p.SchedulerState;
        }
      }

      //adds those items to the snapshot that haven't been found while looking-up the plan.
      //Has the effect to add 'VIP'-Processes that are started by user request and thus 
      //haven't been spotted on the plan.
      SCHEDULERLib.Main m = new MainClass();
      System.Console.WriteLine("toAdd has "+toAdd.Count+" SProcs");
      SCHEDULERLib.Planner planner = m.GetPlanner();

      foreach (SProcess p in toAdd)
      {
        // Adds to the _snapShot field, not to the snapShot parameter, so both must refer to the
        // same snapshot; a name already present throws on Add.
        _snapShot.NoticedProcessNamesHash.Add(p.GetUniqueProcessName(), p);
        System.Console.WriteLine("  Added 'foreign' SProc "+p.GetUniqueProcessName());
      }
    }

    private bool IsSchedulerInPauseState(int schedulerStatus)
    {
      SC_PlannerStatus schedulerState = (SC_PlannerStatus)schedulerStatus;
      // The status is a bit set: either the pausing or the paused bit counts as pause.
      bool isInPause = ((schedulerState & SC_PlannerStatus.SCC_PlannerStatus_Pausing) > 0) || ((schedulerState & SC_PlannerStatus.SCC_PlannerStatus_Paused) > 0);
      return isInPause;
    }

    private bool IsSchedulerInRunningState(int schedulerStatus, bool isInSimulation)
    {
      SC_PlannerStatus schedulerState = (SC_PlannerStatus)schedulerStatus;
      bool isRunning = ((schedulerState & SC_PlannerStatus.SCC_PlannerStatus_Running) > 0);
      
      //when in simulation mode the scheduler sporadically reports an invalid state...
      if (isInSimulation)
      {
        isRunning = false;
      }
      return isRunning;
    }

    private bool IsSchedulerInStoppedState(int schedulerErrorValue)
    {
      SC_PlannerError plannerError = (SC_PlannerError)schedulerErrorValue;
      // Any one of the three error bits makes this true.
      bool isStopped = ((plannerError & SC_PlannerError.SCC_PlanErr_None) > 0) ||
          ((plannerError & SC_PlannerError.SCC_PlanErr_Halted) > 0) ||
          ((plannerError & SC_PlannerError.SCC_PlanErr_Canceled) > 0);
      return isStopped;
    }
  }
}

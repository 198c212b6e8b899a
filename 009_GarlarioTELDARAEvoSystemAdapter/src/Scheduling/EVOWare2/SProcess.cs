using System;
using System.Collections.Generic;
using Garlario.TELDARA.Global;

namespace Garlario.TELDARA.EvoSystemAdapter.Scheduling.EVOWare2
{
  /// <summary>
  /// This class represents a process that can be queried from the scheduler.
  /// </summary>
  public class SProcess
  {

    /// <summary>
    /// Encapsulates the RunId of the process as reported by the scheduler
    /// when GetProcesses() is called.
    /// </summary>
    public short ProcessRunId
    {
      // Never negative; the constructor rejects negative run ids.
      get { return _processRunId; }
    }
    
    /// <summary>
    /// Represents the name of the AssistantIndex that has been stated by the
    /// scheduler.
    /// This name can be either a full path or a filename with extension.
    /// </summary>
    public string ProcessName
    {
      get { return _processName; }
    }

    /// <summary>
    /// List that contains all visited AssistantIndices.
    /// </summary>
    public List<SBelegung> BelegungsList
    {
      get { return _belegungsList; }
    }

    /// <summary>
    /// Maximum amount of time the scheduler reserved for this process.
    /// </summary>
    public int ProcessDuration
    {
      get { return _processDuration; }
      set { _processDuration = value; }
    }

    /// <summary>
    /// Indicates whether this process is detected as currently running.
    /// </summary>
    public bool IsActive
    {
      get { return _isActive; }
      set { _isActive = value; }
    }

    /// <summary>
    /// Null until the scheduler's process list is merged in, which happens only for processes
    /// reported by GetProcesses.
    /// </summary>
    private SCHEDULERLib.SC_ProcessStatus? _schedulerState = null;
    /// <summary>
    /// Retrieves the state of the process as reported from the scheduler
    /// when the snapshot has been taken.
    /// </summary>
    public SCHEDULERLib.SC_ProcessStatus? SchedulerState
    {
      get { return _schedulerState; }
      set { _schedulerState = value; }
    }

    /// <summary>
    /// SProcess without the required params only
    /// must not exist.
    /// </summary>
    private SProcess()
    {
    }

    
    /*********************************
     * members for internal use only *
     *********************************/
    private string _processName = "";
    private short _processRunId = 0;
    private List<SBelegung> _belegungsList = new List<SBelegung>();
    private int _processDuration = 0;
    private bool _isActive = false;

    #region constructors

    /// <summary>
    /// Constructor. Encapsulates a process s taken from the scheduler.
    /// By definition processes assigned to this constructor are assumed
    /// as being *not* active.
    /// </summary>
    /// <param name="processName">Is the name of the process that has been stated by the scheduler.
    /// This name can be either an absolute path or the plain filename without path.</param>
    /// <param name="processRunId">The id that is assigned to the process as maintained in the scheduler.</param>
    public SProcess(string processName, short processRunId)
    {
      // Both rules protect the unique name: an empty name would give keys like "#3".
      if (string.IsNullOrEmpty(processName))
      {
        throw new ArgumentException("Parameter 'processName' must not be null or empty string.");
      }
      if (processRunId < 0)
      {
        throw new ArgumentException("Parameter 'processRunId' must not be less than 0 (actual value is " + processRunId + ").");
      }

      _processName = processName;
      _processRunId = processRunId;
    }
    #endregion

    #region public methods

    #region helper methods
    /// <summary>
    /// Returns a unique string that relates to this process, composed of process name and run id.
    /// </summary>
    /// <returns>Process name + '#' + run id.</returns>
    public string GetUniqueProcessName()
    {
      // Identity is name plus run id, e.g. "Mix" and 3 give "Mix#3"; the same name with another
      // run id is a separate process.
      return CreateUniqueProcessName(_processName, _processRunId);
    }

    /// <summary>
    /// Returns a unique string that relates to process name and run id.
    /// </summary>
    /// <param name="processName">Name of the process.</param>
    /// <param name="runId">The id of the process's current run, i.e. the value mainatined by the scheduler.</param>
    /// <returns>Process name + '#' + run id.</returns>
    public static string CreateUniqueProcessName(string processName, short runId)
    {
        return processName + "#" + runId;
    }
    #endregion

    #endregion
  }
}

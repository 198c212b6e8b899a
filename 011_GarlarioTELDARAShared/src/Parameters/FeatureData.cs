using System;

namespace Garlario.TELDARA.Shared.Parameters
{
  [SerializableAttribute]
  public class FeatureData
  {
    /// <summary>
    /// All features default to off and the software name to "UNKNOWN" until set by the server.
    /// </summary>
    private bool _simultaneousRunnablesAllowed = false;

    private bool _methodsSupported = false;
    private bool _processesSupported = false;
    private bool _scriptsSupported = false;
    private bool _restrictedProcessMode = false;

    private string _softwareName = "UNKNOWN";

    public FeatureData()
    {
    }


    /// <summary>
    /// RestrictedProcessMode is not a constructor argument and stays false unless set through its
    /// property.
    /// </summary>
    public FeatureData(bool simultaneousRunnablesAllowed, bool methodsSupported, bool processesSupported, bool scriptsSupported, string softwareName)
    {
      _simultaneousRunnablesAllowed = simultaneousRunnablesAllowed;
      _methodsSupported = methodsSupported;
      _processesSupported = processesSupported;
      _scriptsSupported = scriptsSupported;
      _softwareName = softwareName;
    }

    /// <summary>
    /// Determines whether methods are supported
    /// </summary>
    public bool MethodsSupported
    {
      get { return _methodsSupported; }
      set { _methodsSupported = value; }
    }

    /// <summary>
    /// Determines whether processes are supported
    /// </summary>
    public bool ProcessesSupported
    {
      get { return _processesSupported; }
      set { _processesSupported = value; }
    }

    /// <summary>
    /// Determines whether scripts are supported
    /// </summary>
    public bool ScriptsSupported
    {
      get { return _scriptsSupported; }
      set { _scriptsSupported = value; }
    }

    /// <summary>
    /// Determines whether only one process may be loaded
    /// </summary>
    public bool RestrictedProcessMode
    {
      get { return _restrictedProcessMode; }
      set { _restrictedProcessMode = value; }
    }

    /// <summary>
    /// Determines whether more than one runnable may be loaded into memory at a time.
    /// </summary>
    public bool SimultaneousRunnablesAllowed
    {
      get { return _simultaneousRunnablesAllowed; }
      set { _simultaneousRunnablesAllowed = value; }
    }

    /// <summary>
    /// Free-form name of the controlling software as reported by the server.
    /// </summary>
    public string SoftwareName
    {
      get { return _softwareName; }
      set { _softwareName = value; }
    }
  }
}

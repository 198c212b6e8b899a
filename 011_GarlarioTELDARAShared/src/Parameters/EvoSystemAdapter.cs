using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Collections.Generic;

using Garlario.TELDARA.Global;


namespace Garlario.TELDARA.Shared.Parameters
{
  #region Runnable related stuff --> Script, Process, Method
  #region Script

  /// <summary>
  /// Data must be passed when an instance of this type is created.
  /// </summary>
  [SerializableAttribute]
  public class Script : RunnableBase
  {
    /// <summary>
    /// Must not be used.
    /// </summary>
    private Script()
    {
    }

    /// <summary>
    /// Base constructor receives name and access time only; the suffix is added later by
    /// GetFileName, so the name may be stored with or without ".esc".
    /// </summary>
    public Script(string name, DateTime lastAccessed)
      : base(name, lastAccessed)
    {
    }

    public Script(string name, DateTime lastAccessed, int identifier)
      : base(name, lastAccessed, identifier)
    {
    }

    #region Helper methods
    /// <summary>
    /// Provides method to correctly store runnable filenames including file-suffix
    /// </summary>
    /// <returns>The method returns a string instance ending with suffix .esc</returns>
    public override string GetFileName()
    {
      // Suffix check is case-insensitive, so "Run.ESC" is returned unchanged rather than becoming
      // "Run.ESC.esc"; a null Name throws here.
      string ret = Name;
      if (!Name.ToLower().EndsWith(".esc"))
      {
        // Only a missing suffix is appended, e.g. "Prime" becomes "Prime.esc"; "Prime.txt" becomes
        // "Prime.txt.esc".
        ret += ".esc";
      }
      return ret;
    }
    #endregion
  }

  #endregion Script

  #region Process

  /// <summary>
  /// Represents a workarea user process file (.epd)
  /// Data must be passed when an instance of this type is created.
  /// </summary>
  [SerializableAttribute]
  public class Process : RunnableBase
  {
    /// <summary>
    /// Must not be used.
    /// </summary>
    private Process()
    {
    }
    /// <summary>
    /// Constructor used if identifier is not used
    /// </summary>
    /// <param name="name">Name of the process</param>
    /// <param name="lastAccessed">Last access date/time of the process</param>
    public Process(string name, DateTime lastAccessed)
      : base(name, lastAccessed)
    {
    }
    /// <summary>
    /// Constructor used if identifier is used
    /// </summary>
    /// <param name="name">Name of the process</param>
    /// <param name="lastAccessed">Last access date/time of the process</param>
    /// <param name="identifier">Identifier of the process</param>
    public Process(string name, DateTime lastAccessed, int identifier)
      : base(name, lastAccessed, identifier)
    {
    }

    #region Helper methods
    /// <summary>
    /// Provides method to correctly store runnable filenames including file-suffix
    /// </summary>
    /// <returns>The method returns a string instance ending with suffix .epd</returns>
    public override string GetFileName()
    {
      string ret = Name;
      // Same case-insensitive check as for scripts, e.g. "Wash.EPD" stays as is, "Wash" becomes
      // "Wash.epd".
      if (!Name.ToLower().EndsWith(".epd"))
      {
        ret += ".epd";
      }
      return ret;
    }
    #endregion
  } // class Process

  #endregion Process

  #region Method

  /// <summary>
  /// Represents a workarea user method file (.mth)
  /// Data must be passed when an instance of this type is created.
  /// </summary>
  [SerializableAttribute]
  public class Method : RunnableBase
  {

    /// <summary>
    /// Must not be used.
    /// </summary>
    private Method()
    {
    }
    /// <summary>
    /// Constructor used if identifier is not used
    /// </summary>
    /// <param name="name">Name of the method</param>
    /// <param name="lastAccessed">Last access date/time of the method</param>
    public Method(string name, DateTime lastAccessed)
      : base(name, lastAccessed)
    {
    }
    /// <summary>
    /// Constructor used if identifier is used
    /// </summary>
    /// <param name="name">Name of the method</param>
    /// <param name="lastAccessed">Last access date/time of the method</param>
    /// <param name="identifier">Identifier of the method</param>
    public Method(string name, DateTime lastAccessed, int identifier)
      : base(name, lastAccessed, identifier)
    {
    }

    #region Helper methods
    /// <summary>
    /// Provides method to correctly store runnable filenames including file-suffix
    /// </summary>
    /// <returns>The method returns a string instance ending with suffix .mth</returns>
    public override string GetFileName()
    {
      string ret = Name;
      // Same case-insensitive check, e.g. "Dilute" becomes "Dilute.mth", "Dilute.MTH" stays
      // unchanged.
      if (!Name.ToLower().EndsWith(".mth"))
      {
        ret += ".mth";
      }
      return ret;
    }
    #endregion
  } // class Method
  #endregion Method 
  #endregion Runnable related stuff


  #region Userlist
  /// <summary>
  /// gives a list of EVOWare users to the client
  /// </summary>
  [SerializableAttribute]
  public class UserlistParameter : ReturnParameter
  {
    /// <summary>
    /// Creates an empty parameter
    /// </summary>
    /// <param name="testResult">Result the userlist query</param>
    /// <param name="resultStr">Message as a result of the userlist query</param>
    /// <param name="errorStr">Additional error message as result of the userlist query</param>
    /// <param name="exceptionDataStr">Exception description (if any)</param>
    public UserlistParameter(EvoConstants.TestResultType testResult, string resultStr, string errorStr, string exceptionDataStr)
      : this(testResult, resultStr, errorStr, exceptionDataStr, new List<UserInfo>())
    {
    }

    /// <summary>
    /// Creates a parameter with given users
    /// </summary>
    /// <param name="testResult">Result of the userlist query</param>
    /// <param name="resultStr">Message as a result of the userlist query</param>
    /// <param name="errorStr">Additional error message as result of the userlist query</param>
    /// <param name="exceptionDataStr">Exception description (if any)</param>
    /// <param name="users">List of users</param>
    public UserlistParameter(EvoConstants.TestResultType testResult, string resultStr, string errorStr, string exceptionDataStr, List<UserInfo> users)
      : base(testResult, resultStr, errorStr, exceptionDataStr)
    {
      // The list is copied into the internal list, so later changes to the caller's list do not
      // reach this parameter; null is rejected rather than treated as empty.
      if (users == null)
      {
        throw new ArgumentNullException("Parameter 'users' must not be null.");
      }
      _users.AddRange(users);
    }

    /// <summary>
    /// List of users
    /// </summary>
    public List<UserInfo> Users
    {
      // Returns the live internal list; callers adding or removing entries change this parameter
      // directly.
      get { return _users; }
    }
    private List<UserInfo> _users = new List<UserInfo>();
  }
  #endregion Userlist

  #region EVOWare start stuff
  [Serializable]
  public class EvowareSwArgs : EvoSwArgs
  {

    private bool _useEvoPlus = false;
    private bool _useSimulationmode = false;
    private bool _hideGui = false;
    /// <summary>
    /// Worktable file used when none is set; not part of the command line produced below.
    /// </summary>
    private string _defaultWorktable = "Empty.ewt";

    public EvowareSwArgs()
    {
    }

    public EvowareSwArgs(bool useEvoPlus, bool useSimulationmode)
    {
      _useEvoPlus = useEvoPlus;
      _useSimulationmode = useSimulationmode;
    }

    public bool UseEvoPlus
    {
      get { return _useEvoPlus; }
      set { _useEvoPlus = value; }
    }

    public bool UseSimulationMode
    {
      get { return _useSimulationmode; }
      set { _useSimulationmode = value; }
    }

    public bool HideGui
    {
      get { return _hideGui; }
      set { _hideGui = value; }
    }

    public string DefaultWorktable
    {
      get { return _defaultWorktable; }
      set { _defaultWorktable = value; }
    }

    /// <summary>
    /// Builds the argument string, each switch starting with a space, e.g. simulation without
    /// EvoPlus for user "op" gives " -sim -b -u op".
    /// </summary>
    public override string GetCommandlineString(string userName, string userPassword)
    {
      string ret = string.Empty;
      if (_useSimulationmode)
      {
        ret += " -sim";
      }
      // The "-b" switch is emitted when EvoPlus is NOT used.
      if (!_useEvoPlus)
      {
        ret += " -b";
      }
      // User name and password are appended verbatim without quoting, so a value containing spaces
      // splits into several arguments.
      if (!string.IsNullOrEmpty(userName))
      {
        ret += " -u " + userName;
      }
      if (!string.IsNullOrEmpty(userPassword))
      {
        ret += " -w " + userPassword;
      }
      if (_hideGui)
      {
        // This switch carries a trailing space, unlike the others.
        ret += " -h ";
      }
      return ret;
    }

    public override string GetSoftwareName()
    {
      return "EVOWare-2";
    }
  } // class EvowareSwArgs

  #endregion EVOWare start stuff
}
// namespace Garlario.TELDARA.Shared.Parameters 

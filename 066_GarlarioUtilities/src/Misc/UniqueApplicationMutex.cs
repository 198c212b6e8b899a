using System.Security.AccessControl;
using System;
using System.Threading;

namespace Garlario.Utilities.Misc
{
	/// <summary>
	/// Represents a unique (multi-process) mutex.
	/// </summary>
  public class UniqueApplicationMutex
	{
    #region Members
    /// <summary>
    /// Null until the first check. Closed and replaced on every later check.
    /// </summary>
    private Mutex _mutex;
    private string _id;
    private bool _isIdOwnerOfMutex;
    #endregion // Members

    #region Properties
    /// <summary>
    /// Gets the internal mutex object.
    /// </summary>
    public Mutex Mutex { get { return _mutex; } }

    /// <summary>
    /// Gets the unqiue identifier of the mutex.
    /// </summary>
    public string Id { get { return _id; } }

    /// <summary>
    /// Gets a flag indicating whether the mutex id is currently owned 
    /// by a cooperating thread.
    /// </summary>
    private bool IsIdOwnerOfMutex { get { return _isIdOwnerOfMutex; } }
    #endregion // Properties

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="UniqueApplicationMutex"/> 
    /// type.
    /// </summary>
    /// <param name="mutexIdentifier">The mutex identifier.</param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="mutexIdentifier"/> 
    /// is <see langword="null"/>.</para>
    /// </exception> 
    /// <exception cref="ArgumentException">
    /// <para><paramref name="mutexIdentifier"/> 
    /// is an empty string.</para>
    /// </exception> 
    public UniqueApplicationMutex(string mutexIdentifier)
    {
      // Null and empty names are refused, so every instance refers to a named, system-wide mutex.
      if (mutexIdentifier == null)
      {
        throw new ArgumentNullException("ApplicationMutex.Constructor: " +
          "parameter 'mutexIdentifier' must not be null.");
      }
      if (mutexIdentifier.Length == 0)
      {
        throw new ArgumentException("ApplicationMutex.Constructor: " +
          "parameter 'mutexIdentifier' must not be the empty string.");
      }

      _id = mutexIdentifier;
    }
    #endregion // Constructor

    #region Methods
    /// <summary>
    /// Indicates whether the application identified by this instance
    /// is already running.
    /// </summary>
    /// <param name="takeOwnerShip">A flag indicating whether to 
    /// take ownership of the mutex, if not already owned by a cooperating thread.
    /// Note that this flags only has any meaning when this instance is the
    /// first cooperating thread to request ownership of the mutex, i.e.
    /// a process cannot request ownership twice for example.</param>
    /// <returns>
    /// <see langword="true"/> if the application is already running;
    /// otherwise, <see langword="false"/>.
    /// </returns>
    public bool IsApplicationIdAlreadyRunning(bool takeOwnerShip)
    {
      // Closing the earlier handle first means a repeated call checks again instead of finding the
      // handle this instance opened itself.
      if (_mutex != null)
      {
        _mutex.Close();
        _mutex = null;
      }

      // First check if the mutex already exists for another instance;
      // access is granted with all rights:
      try
      {
        if (takeOwnerShip)
        {
          // FullControl is asked for when ownership is wanted; if that access is refused, the
          // exception is not caught here and goes to the caller.
          _mutex = Mutex.OpenExisting(_id,
            System.Security.AccessControl.MutexRights.FullControl);
        }
        else
        {
          _mutex = Mutex.OpenExisting(_id,
            System.Security.AccessControl.MutexRights.ReadPermissions);
        }
      }
      catch (WaitHandleCannotBeOpenedException)
      {
        // Exception is expected here if the mutex doesn't exist.
      }

      // If we reach this point the mutex doesn't exist, so we create it:
      if (_mutex == null)
      {
        // Another process can create the mutex between the failed open and this line; that case is
        // not detected here and is still reported as not running.
        _mutex = new Mutex(takeOwnerShip, _id);
        _isIdOwnerOfMutex = true;
      }
      else
      {
        // An existing mutex means another instance created it, so this instance does not own it.
        _isIdOwnerOfMutex = false;
      }

      // _isIdOwnerOfMutex implies the mutex wasn't already created,
      // so the application cannot already be running if we took ownership:
      return ! _isIdOwnerOfMutex;
    }
    #endregion // Methods
  }
}

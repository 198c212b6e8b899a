using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garlario.TELDARA.Global
{
    /// <summary>
    /// Specialized constants for Evoware
    /// </summary>
    /// <remarks>
    /// Note that there are also constants for Touch Pad in a separate assembly!
    /// </remarks>
    public class EvoConstants
    {
        /// <summary>
        /// Evo system state
        /// </summary>
        public enum EvoSysState
        {
            /// <summary>
            /// Unknown state
            /// </summary>
            Unknown,

            /// <summary>
            /// Evo not running
            /// </summary>
            NotRunning,

            /// <summary>
            /// Evo running and available for operation
            /// </summary>
            AvailableForRemoteOperation,

            /// <summary>
            /// Evo is running but it is not available to be controlled by the touch screen.
            /// This will happen when you switch Evoware to user mode.
            /// </summary>
            NotAvailableForRemoteOperation,
            // Names used by 009/011; GetCurrentState treats 0 as not running.
            NOT_YET_DETECTED = Unknown,
            DOWN = Unknown,
            RUN = AvailableForRemoteOperation,
            Busy = NotAvailableForRemoteOperation,
            UnexpectedState
        }

        /// <summary>
        /// Evo event reason
        /// </summary>
        public enum EventReason
        {
            /// <summary>
            /// No event reason defined
            /// </summary>
            None,

            /// <summary>
            /// Method execution has been started
            /// </summary>
            BeginRun,

            /// <summary>
            /// Method execution has been finished
            /// </summary>
            EndRun,
            Default = None
        }

        /// <summary>
        /// Run state
        /// </summary>
        public enum RunState
        {
            /// <summary>
            /// A run is running and not in pausing state
            /// </summary>
            Normal,

            /// <summary>
            /// The run has been paused
            /// </summary>
            Paused,

            /// <summary>
            /// The run has been aborted
            /// </summary>
            Aborted
        }

        /// <summary>
        /// State of "runnable"
        /// </summary>
        /// <remarks>
        /// Reference SysCntControlHdlr.h
        /// </remarks>
        public enum RunnableState
        {
            /// <summary>
            /// State of runnable is unknown
            /// </summary>
            Undefined,

            /// <summary>
            /// Runnable got cleared
            /// </summary>
            Cleared,

            /// <summary>
            /// Runnable has been prepared
            /// </summary>
            Prepared,

            /// <summary>
            /// State started, running, paused ... see Evo sourcecode
            /// </summary>
            Started,

            /// <summary>
            /// Runnable is running
            /// </summary>
            Running,

            /// <summary>
            /// Runnable has been paused
            /// </summary>
            Paused,

            /// <summary>
            /// Runnable has been stopped
            /// </summary>
            Stopped,

            /// <summary>
            /// Runnable has been finished successfully
            /// </summary>
            Finished

        }

        /// <summary>
        /// Type of runnables
        /// </summary>
        /// <remarks>
        /// Please see CCS_IControlEvents.cs (Evo2)!
        /// </remarks>
        public enum RunnableType
        {
			/// <summary>
			/// Unknown runnable type
			/// </summary>
			Unknown,

			/// <summary>
			/// Runnable is a method and represents a certain worktable configuration
			/// </summary>
			Method,

			/// <summary>
			/// Runnable is a process that can be used be different methods and worktable configurations.
			/// </summary>
			Process,

			/// <summary>
			/// Runnabke is a script
			/// </summary>
			Script
		}

		/// <summary>
		/// Script execution state
		/// </summary>
		public enum SC_Status
		{
			///<summary> state unknown </summary>
			STATUS_UNKNOWN,
			///<summary> no instruments defined </summary>
			STATUS_NOINTRUMENTS,
			///<summary> script is loading </summary>
			STATUS_LOADING,
			///<summary> instruments must be initialised before executing any commands that use them </summary>
			STATUS_NOTINITIALIZED = 0x0004,
			///<summary> script is initialising instruments </summary>
			STATUS_INITIALIZING = 0x0008,
			///<summary> instruments have been initialised </summary>
			STATUS_INITIALIZED = 0x0010,
			///<summary> script is shutting down instruments </summary>
			STATUS_SHUTTINGDOWN = 0x0020,
			///<summary> instruments have been shut down </summary>
			STATUS_SHUTDOWN = 0x0040,
			///<summary> script is unloading </summary>
			STATUS_UNLOADING = 0x0080,
			///<summary> script is executing </summary>
			STATUS_RUNNING = 0x0100,
			///<summary> script has been asked to pause </summary>
			STATUS_PAUSEREQUESTED = 0x0200,
			///<summary> script has paused </summary>
			STATUS_PAUSED = 0x0400,
			///<summary> script is missing a resource </summary>
			STATUS_RESOURCEMISSING = 0x0800,
			///<summary> script has detected a deadlock </summary>
			STATUS_DEADLOCK = 0x1000,
			///<summary> script execution error (hardware error by default) </summary>
			STATUS_EXECUTIONERROR = 0x2000,
			///<summary> error caused by a violation of a time constraint </summary>
			STATUS_TIMEVIOLATION = 0x00004000,

			///<summary> instrument is free and can be used by another runnable </summary>
			STATUS_IDLE = 0x00010000,
			///<summary> instrument is in use by another runnable </summary>
			STATUS_BUSY = 0x00020000,
			///<summary> instrument execution has been aborted </summary>
			STATUS_ABORTED = 0x00040000,
			///<summary> instrument execution has been stopped </summary>
			STATUS_STOPPED = 0x00080000,
			///<summary> instrument is pipetting </summary>
			STATUS_PIPETTING = 0x00100000,
			///<summary> instrument execution error </summary>
			STATUS_ERROR = 0x00200000,
			///<summary> script is in simulation mode </summary>
			STATUS_SIMULATION = 0x00400000,
			///<summary> error while logging on </summary>
			STATUS_LOGON_ERROR = 0x00800000,
			///<summary> unknown instrument state </summary>
			STATUS_STATUS_ERROR = 0x01000000,
			// Names used by 009 E2System (flags combined with the planner status).
			SC_IDLE = STATUS_IDLE,
			SC_RUNNING = STATUS_RUNNING,
			SC_STOP = STATUS_STOPPED,
			SC_ERROR = STATUS_ERROR,
			SC_SIMULATION = STATUS_SIMULATION,
			SC_MEASUREMENT_RUNNING = 0x00008000,
			SC_OFFLINE = 0x02000000,
			SC_SCHEDULER_INVALID_RETURN_VALUE = 0x04000000,
			SELECT_ROBOT_ARM = 0x08000000,
			INIT_ARM = 0x10000000,
			GRIP_FLASK = 0x20000000,
			ROBOTARM_ERROR = 0x40000000,
			SC_WRONG_CONVEYOR_STATUS = unchecked((int)0x80000000)
		}
		
		/// <summary>
		/// Script execution state
		/// </summary>
		public enum SC_ScriptStatus
		{
			///<summary> state unknown </summary>
			SS_UNKNOWN,
			///<summary> instrument is free and can be used by another runnable </summary>
			SS_IDLE,
			///<summary> instrument is in use by another runnable </summary>
			SS_BUSY,
			///<summary> instrument execution has been aborted </summary>
			SS_ABORTED,
			///<summary> instrument execution has been stopped </summary>
			SS_STOPPED,
			///<summary> instrument is pipetting </summary>
			SS_PIPETTING,
			///<summary> script has paused </summary>
			SS_PAUSED,
			///<summary> instrument execution error </summary>
			SS_ERROR,
			///<summary> script is in simulation mode </summary>
			SS_SIMULATION,
			///<summary> unknown instrument state </summary>
			SS_STATUS_ERROR,
			// Names used by 009 E2System.
			IDLE = SS_IDLE,
			BUSY = SS_BUSY,
			ABORTED = SS_ABORTED,
			STOPPED = SS_STOPPED,
			PIPETTING = SS_PIPETTING,
			ERROR = SS_ERROR,
			SIMULATION = SS_SIMULATION,
			ERROR_IN_NAMED_PIPE_ACCESS
		}

        /// <summary>
        /// Item state.
        /// </summary>
        /// <remarks>
        /// Reference: WtItemMonitor.
        /// PerfectXML, WorkTable->CarrierList->carrierState
        /// </remarks>
        public enum ItemState
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,

            /// <summary>
            /// Missing
            /// </summary>
            Missing,

            /// <summary>
            /// Loaded
            /// </summary>
            Loaded,

            /// <summary>
            /// Obsolete
            /// </summary>
            Obsolete
        }

		/// <summary>
		/// Light status
		/// </summary>
		public enum LightStatus
		{
			/// <summary>
			/// Unknown state, this should never happen
			/// </summary>
			UNKNOWN,
			/// <summary>
			/// Light is off
			/// </summary>
			OFF,
			/// <summary>
			/// Green and permanently on
			/// </summary>
			GREEN_STEADY,
			/// <summary>
			/// Green and flashing
			/// </summary>
			GREEN_FLASHING,
			/// <summary>
			/// Red and flashing
			/// </summary>
			RED_FLASHING,
			NotDetected = UNKNOWN
		}

		/// <summary>
        /// Test result
        /// </summary>
        public enum TestResultType
        {
            /// <summary>
            /// Unknown result. Something must have gone wrong.
            /// </summary>
            unknown,

            /// <summary>
            /// Successful
            /// </summary>
            successful,

            /// <summary>
            /// Not successful
            /// </summary>
            unsuccessful,

            /// <summary>
            /// An error occured
            /// </summary>
            exceptionOccured,
            // Names used by 009/011/012.
            NOT_SPECIFIED = unknown,
            SUCCESS = successful,
            ERROR = unsuccessful,
            WARNING,
            UnableToExecute
        }
		

    }


	/// <summary>
	/// Thrown when Evoware system should be running, but it is not.
	/// Some operations will not work without a connection to the Evoware instrument.
	/// </summary>
	public class EvoSystemNotRunningException : ApplicationException
	{
		/// <summary>
		/// State of Evoware system
		/// </summary>
		public EvoConstants.EvoSysState DetectedEvoSysState
		{
			// Defaults to Unknown when a constructor without a state argument was used, including
			// the serialization constructor, which does not restore this field.
			get { return _detectedEvoSysState; }
			// The setter is public, so code catching the exception may refine the state after it
			// was thrown; nothing else depends on the value at construction.
			set { _detectedEvoSysState = value; }
		}
		/// <summary>
		/// Internal/primary state variable
		/// </summary>
		protected EvoConstants.EvoSysState _detectedEvoSysState = EvoConstants.EvoSysState.Unknown;

		#region constructors
		/// <summary>
		/// default constructor
		/// </summary>
		public EvoSystemNotRunningException():base()
		{
		}

		/// <summary>
		/// default constructor
		/// </summary>
		public EvoSystemNotRunningException(String message):base(message)
		{
		}

		/// <summary>
		/// default constructor
		/// </summary>
		public EvoSystemNotRunningException(String message, Exception innerException):base(message, innerException)
		{
		}

		/// <summary>
		/// default constructor
		/// </summary>
		public EvoSystemNotRunningException(SerializationInfo info,StreamingContext context):base(info,context)
		{
		}

		/// <summary>
		/// default constructor
		/// </summary>
		public EvoSystemNotRunningException(String message,EvoConstants.EvoSysState systemState):base(message)
		{
			// Records the state that was seen when the check failed, for example NotRunning, or
			// NotAvailableForRemoteOperation when the software is up but in user mode. Callers can
			// use it to tell the two cases apart without parsing the message.
			_detectedEvoSysState = systemState;
		}

		/// <summary>
		/// default constructor
		/// </summary>
		public EvoSystemNotRunningException(String message, Exception innerException, EvoConstants.EvoSysState systemState):base(message, innerException)
		{
			// Same as the two-argument form, but keeps the underlying failure as the inner
			// exception so the original cause and stack trace are not lost.
			_detectedEvoSysState = systemState;
		}
		#endregion constructors

	}

}

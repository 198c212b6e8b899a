/*
 * Declares managed views of a COM scheduler component: three creatable classes whose extern
 * members the runtime forwards to the COM object identified by each class's Guid, and the enums
 * passed through them. MainClass returns the Loader and Planner interfaces. The loader's methods
 * act on instruments and raise the events it declares. The planner takes processes, controls and
 * saves schedules, and reports status, errors and per-process state. No member has a managed body,
 * so all behavior, validation and ordering come from the COM server; the enums only fix the
 * integer values both sides must agree on.
 */
namespace SCHEDULERLib
{
    /// <summary>
    /// Constants for enum InstrumentType
    /// </summary>
    public enum InstrumentType
    {
        /// <summary>
        /// Zero is the only member that is not a single bit, and it is also
        /// default(InstrumentType), so an unset field reads as IT_Unknown and no mask test such as
        /// (value &amp; IT_Tool) != 0 can match it.
        /// </summary>
        IT_Unknown = 0,
        /// <summary>
        /// From here on each member is a distinct bit, so members can be ORed: IT_Module | IT_Tool
        /// | IT_Robot is 1 + 2 + 64 = 67. The enum has no FlagsAttribute, so ToString on such a
        /// combination prints 67 rather than the member names.
        /// </summary>
        IT_Module = 1,
        IT_Tool = 2,
        IT_DataFlow = 4,
        IT_Position = 8,
        IT_OnTheFly = 16,
        IT_WorkDuringPause = 32,
        IT_Robot = 64,
        IT_WorktableAffected = 128,
    }

    /// <summary>
    /// ComImportAttribute with the Guid below makes new LoaderClass() ask COM to create the object
    /// with that class ID, and the runtime routes each extern member to it. The source-interface
    /// string separates names with \0 and ends the list with \0\0, so any added name goes before
    /// the final terminator.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.ComSourceInterfacesAttribute("SCHEDULERLib._ILoaderEvents\0\0")]
    [global::System.Runtime.InteropServices.GuidAttribute("19161FF1-C6EE-4A9F-8ADF-4292F3651E87")]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class LoaderClass : ILoader, Loader, _ILoaderEvents_Event
    {

        /// <summary>
        /// Each DispIdAttribute value must equal the dispatch ID of the matching member in the COM
        /// type, because late-bound callers invoke by that number. Editing a signature here changes
        /// only what the runtime marshals, not what the server expects.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern int GetInstrumentCount();

        /// <summary>
        /// Index crosses as a VARIANT (UnmanagedType.Struct on an object), so the boxed type the
        /// caller passes reaches the server as that variant type; which types and which range of
        /// values are accepted is decided by the server. The result comes back as an interface
        /// pointer wrapped in a runtime callable wrapper.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern global::SCHEDULERLib.Instrument GetInstrument([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Index);

        /// <summary>
        /// Like the other void members, this returns no status; the only result a caller sees is
        /// the exception the interop layer throws when the server returns a failing HRESULT.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void LoadInstruments();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern void LoadAllInstruments();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern void UnloadInstruments();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        public virtual extern void InitializeInstruments();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        public virtual extern void ShutdownInstruments();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern void SendCreate();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(11)]
        public virtual extern void SendEmergencyStop();

        /// <summary>
        /// Both strings are marshaled as BSTRs for the duration of the call; a null string goes
        /// across as a null BSTR, not a zero-length one.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(14)]
        public virtual extern void PropagateUserLogin([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Password);

        /// <summary>
        /// These events are extern like the methods, so adding and removing handlers goes to the
        /// interop layer through _ILoaderEvents_Event. StatusChanged here is separate from
        /// PlannerClass.StatusChanged, which has its own delegate type.
        /// </summary>
        public virtual extern event _ILoaderEvents_InstrumentStateChangedEventHandler InstrumentStateChanged;
        public virtual extern event _ILoaderEvents_InstrumentStartupProgressEventHandler InstrumentStartupProgress;
        public virtual extern event _ILoaderEvents_InstrumentsReadyEventHandler InstrumentsReady;
        public virtual extern event _ILoaderEvents_InstrumentsRegisteredEventHandler InstrumentsRegistered;
        public virtual extern event _ILoaderEvents_StatusChangedEventHandler StatusChanged;
        public virtual extern event _ILoaderEvents_InitShutdownProgressEventHandler InitShutdownProgress;
    }

    /// <summary>
    /// TypeLibTypeAttribute value 2 is TypeLibTypeFlags.FCanCreate, recording that the type library
    /// marks this class creatable.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((System.Int16)2)]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.GuidAttribute("9469CC7C-CCEA-4FA4-883D-DCE1C545301D")]
    public class MainClass : IMain, Main
    {

        /// <summary>
        /// The return is typed as the Loader interface that LoaderClass implements, and the
        /// interface pointer is wrapped in a runtime callable wrapper.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern global::SCHEDULERLib.Loader GetLoader();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern global::SCHEDULERLib.Planner GetPlanner();
    }

    /// <summary>
    /// Same import pattern as LoaderClass: creatable through its Guid, with extern members
    /// forwarded to COM and events coming from the planner source interface named in the string.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute((System.Int16)2)]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComSourceInterfacesAttribute("SCHEDULERLib._IPlannerEvents\0\0")]
    [global::System.Runtime.InteropServices.GuidAttribute("67560142-6E07-4A47-AD61-92C79BCA467B")]
    public class PlannerClass : IPlanner, Planner, _IPlannerEvents_Event
    {

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern int GetTime();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern short GetTimeSlice();

        /// <summary>
        /// ExecutionString is passed as a BSTR. Priority and Emergency use C# default values, which
        /// the compiler copies into each call site, so a caller that omits them sends 0 and
        /// PP_NORMAL, and a changed default reaches callers only when they are recompiled. The
        /// short return has the same width as the PID parameters of CancelProcess and
        /// GetProcessStatus.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern short InsertProcess([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ExecutionString, [global::System.Runtime.InteropServices.In] short Priority = 0, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.ComAliasName("SCHEDULERLib.SC_EmergencyLevel")] global::SCHEDULERLib.SC_EmergencyLevel Emergency = SC_EmergencyLevel.PP_NORMAL);

        /// <summary>
        /// No call order among Pause, Restart, Halt and Start is enforced on the managed side; the
        /// COM object decides what each call does in its current state, and a failing HRESULT
        /// surfaces as an exception.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        public virtual extern void Pause();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(11)]
        public virtual extern void Restart();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(12)]
        public virtual extern void Halt();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(13)]
        public virtual extern void Start();

        /// <summary>
        /// The native date value is converted to DateTime by the marshaler, and the result has
        /// DateTimeKind.Unspecified, so it carries no time zone.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(17)]
        public virtual extern System.DateTime GetStartTime();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(18)]
        public virtual extern int GetSampleCount([global::System.Runtime.InteropServices.In] int PID);

        /// <summary>
        /// The BSTR the server returns is copied into a managed string and then freed by the
        /// marshaler. Which values of Index are valid, and from which base, is the server's to
        /// decide.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(19)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetSampleName([global::System.Runtime.InteropServices.In] int PID, [global::System.Runtime.InteropServices.In] int Index);

        /// <summary>
        /// The server fills the struct through the out parameter, and the marshaler copies it back
        /// by layout, so tagComSResources must match the server's structure field for field.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(20)]
        public virtual extern void GetPlan([global::System.Runtime.InteropServices.Out] out global::SCHEDULERLib.tagComSResources pRes);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        public virtual extern void SaveSchedule([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);

        /// <summary>
        /// Iterations defaults to 0 at the call site, in the same way as InsertProcess's defaults;
        /// ResetStartTimes has no default and must always be passed.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(22)]
        public virtual extern void LoadSchedule([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [global::System.Runtime.InteropServices.In] int ResetStartTimes, [global::System.Runtime.InteropServices.In] int Iterations = 0);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(24)]
        public virtual extern void Clear();

        /// <summary>
        /// PID is a short here and in GetProcessStatus but an int in GetSampleCount and
        /// GetSampleName. A short widens implicitly, but an int going the other way needs a cast
        /// that wraps above 32767; for example, 40000 becomes -25536.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(27)]
        public virtual extern void CancelProcess([global::System.Runtime.InteropServices.In] short PID);

        /// <summary>
        /// The value arrives as the enum's underlying int, so a status the enum does not name still
        /// comes through unchanged; a switch over SC_ProcessStatus needs a default branch for it.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(28)]
        public virtual extern global::SCHEDULERLib.SC_ProcessStatus GetProcessStatus([global::System.Runtime.InteropServices.In] short PID);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(30)]
        public virtual extern void ResetWarningFlag();

        /// <summary>
        /// The VARIANT is converted to an object whose runtime type depends on what the server puts
        /// in it, so callers must check the type before casting.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(31)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
        public virtual extern object GetComments();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(32)]
        public virtual extern void WasteInstrument([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string CallName);

        /// <summary>
        /// Unlike InsertProcess, the defaults here come from OptionalAttribute plus
        /// DefaultParameterValue or DateTimeConstant, which C# also reads as optional parameters:
        /// Priority 0, Emergency PP_NORMAL and BatchNumber 1. StartTime and Offset share one
        /// DateTimeConstant tick value, so an omitted argument and an explicit DateTime equal to
        /// that constant look the same to the server.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(33)]
        public virtual extern short InsertProcessEx([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ExecutionString, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.DefaultParameterValue((System.Int16)(0))] short Priority, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.ComAliasName("SCHEDULERLib.SC_EmergencyLevel")][global::System.Runtime.InteropServices.DefaultParameterValue(SC_EmergencyLevel.PP_NORMAL)] global::SCHEDULERLib.SC_EmergencyLevel Emergency, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.DefaultParameterValueAttribute(1)] int BatchNumber, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.CompilerServices.DateTimeConstantAttribute(599264352000000000)] System.DateTime StartTime, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.CompilerServices.DateTimeConstantAttribute(599264352000000000)] System.DateTime Offset);

        /// <summary>
        /// ExtraTime and ExtraTimeFactor are 16-bit, so an int source larger than 32767 wraps when
        /// it is cast down.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(34)]
        public virtual extern void UpdateProcess([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ProcessName, [global::System.Runtime.InteropServices.In] int ReservedTrue, [global::System.Runtime.InteropServices.In] short ExtraTime, [global::System.Runtime.InteropServices.In] short ExtraTimeFactor);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(35)]
        public virtual extern void UpdateConfiguration();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(37)]
        public virtual extern void LoadRecovery();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(38)]
        public virtual extern void DeleteRecovery();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(39)]
        public virtual extern void GetRecoveryMacros([global::System.Runtime.InteropServices.Out] System.IntPtr MacroList);

        /// <summary>
        /// Converted to DateTime in the same way as GetStartTime, with no time zone attached.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(40)]
        public virtual extern System.DateTime GetStartTimeBatch();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(41)]
        public virtual extern void KeepSchedule([global::System.Runtime.InteropServices.In] int Value);

        /// <summary>
        /// The marshaler builds the managed array from the server's result, so the layout of
        /// SProcessInfo must match the server's element structure.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(42)]
        public virtual extern global::SCHEDULERLib.SProcessInfo[] GetProcesses([global::System.Runtime.InteropServices.In] int All);

        public virtual extern event _IPlannerEvents_StatusChangedEventHandler StatusChanged;
        public virtual extern event _IPlannerEvents_PlannerErrorChangedEventHandler PlannerErrorChanged;
        public virtual extern event _IPlannerEvents_PlanChangedEventHandler PlanChanged;
        public virtual extern event _IPlannerEvents_ProcessStatusChangedEventHandler ProcessStatusChanged;

        /// <summary>
        /// Only the getter carries InternalCall because the accessor is what the runtime forwards.
        /// The property is read-only, and its value may be a number SC_PlannerStatus does not name.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(43)]
        public virtual extern global::SCHEDULERLib.SC_PlannerStatus Status { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }

        [global::System.Runtime.InteropServices.DispIdAttribute(44)]
        public virtual extern global::SCHEDULERLib.SC_PlannerError PlannerError { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }

        [global::System.Runtime.InteropServices.DispIdAttribute(45)]
        public virtual extern int Simulation { [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
    }

    /// <summary>
    /// Sequential codes, not bit flags; 0 is both the first member and default(ProductType).
    /// </summary>
    public enum ProductType
    {
        PT_FACTS = 0,
        PT_EvoWareBasic = 1,
        PT_EvoWarePlus = 2,
        PT_EvoWareConfig = 3,
    }

    /// <summary>
    /// PP_NORMAL is 0, which is also what default(SC_EmergencyLevel) produces and what
    /// InsertProcess and InsertProcessEx send when Emergency is omitted.
    /// </summary>
    public enum SC_EmergencyLevel
    {
        PP_NORMAL = 0,
        PP_EMERGENCY = 1,
        PP_HIGHEMERGENCY = 2,
    }

    /// <summary>
    /// Each member is a distinct bit from 1 to 128, and there is no zero member, so
    /// default(SC_LoaderStatus) is a value the enum does not name. The eight values match the first
    /// eight of SC_PlannerStatus bit for bit, so casting through int maps LS_INITIALIZED (16) to
    /// PS_INITIALIZED.
    /// </summary>
    public enum SC_LoaderStatus
    {
        LS_NOINTRUMENTS = 1,
        LS_LOADING = 2,
        LS_NOTINITIALIZED = 4,
        LS_INITIALIZING = 8,
        LS_INITIALIZED = 16,
        LS_SHUTTINGDOWN = 32,
        LS_SHUTDOWN = 64,
        LS_UNLOADING = 128,
    }

    /// <summary>
    /// PE_NOERROR through PE_STOPPED count from 0 to 5 and are not single bits: PE_EXECUTIONERROR
    /// (3) equals PE_RESOURCEMISSING | PE_DEADLOCK. Test these six with ==, and use masks only for
    /// the later powers of two.
    /// </summary>
    public enum SC_PlannerError
    {
        PE_NOERROR = 0,
        PE_RESOURCEMISSING = 1,
        PE_DEADLOCK = 2,
        PE_EXECUTIONERROR = 3,
        PE_TIMEVIOLATION = 4,
        PE_STOPPED = 5,
        // Names of the newer type library that 009/012 use; values inferred (bit flags).
        ERROR_Z_INIT = 8,
        ERROR_FINGER_INIT = 16,
        ERROR_GRIP_FL = 32,
        ERROR_LIQUID = 64,
        ERROR_SITEOPEN = 128,
        /// <summary>
        /// SCC_PlanErr_None is 256, not 0, so a check against PE_NOERROR and a check against
        /// SCC_PlanErr_None never match the same value.
        /// </summary>
        SCC_PlanErr_None = 256,
        SCC_PlanErr_Halted = 512,
        SCC_PlanErr_Canceled = 1024,
    }

    public enum SC_PlannerStatus
    {
        PS_NOINTRUMENTS = 1,
        PS_LOADING = 2,
        PS_NOTINITIALIZED = 4,
        PS_INITIALIZING = 8,
        PS_INITIALIZED = 16,
        PS_SHUTTINGDOWN = 32,
        PS_SHUTDOWN = 64,
        PS_UNLOADING = 128,
        PS_RUNNING = 256,
        PS_PAUSEREQUESTED = 512,
        PS_PAUSED = 1024,
        // Names of the newer type library that 009/012 use.
        SCC_PlannerStatus_Running = PS_RUNNING,
        SCC_PlannerStatus_Pausing = PS_PAUSEREQUESTED,
        SCC_PlannerStatus_Paused = PS_PAUSED,
        /// <summary>
        /// PLSTA_PlanComplete and PLSTA_StopComplete continue the doubling past PS_PAUSED (1024),
        /// to 2048 and 4096, and they have no older-name counterparts.
        /// </summary>
        PLSTA_PlanComplete = 2048,
        PLSTA_StopComplete = 4096,
    }

    /// <summary>
    /// Sequential codes starting at PROC_IDLE = 0, which is also default(SC_ProcessStatus); compare
    /// them with equality, not masks.
    /// </summary>
    public enum SC_ProcessStatus
    {
        PROC_IDLE = 0,
        PROC_BUSY = 1,
        PROC_FINISHED = 2,
        PROC_ERROR = 3,
        PROC_STOPPED = 4,
        // Names of the newer type library that 012 uses.
        PRSTA_ES_Prepared = PROC_IDLE,
        PRSTA_ES_Running = PROC_BUSY,
        PRSTA_ES_Terminated = PROC_FINISHED,
        PRSTA_ES_Suspended = PROC_STOPPED,
        PRSTA_ES_Suspending = 5,
    }
}

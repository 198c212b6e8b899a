/*
 * Declares the managed views of three COM dual interfaces. Callers hold them as runtime callable
 * wrappers, and each call crosses into the COM object behind the wrapper. Every member has no
 * managed body: the runtime forwards the call through the interface's vtable or, for late-bound
 * callers, through IDispatch by the DispId shown. IMain is the entry interface, handing out
 * objects typed Loader and Planner. Strings travel as BSTRs, object parameters as VARIANTs, and
 * DateTime values are converted by the interop marshaler.
 */
[assembly: System.Reflection.AssemblyVersionAttribute("2.2.5.1")]

namespace SCHEDULERLib {
    using System.Runtime.InteropServices;
    using System;
    
    
    /// <summary>
    /// Member order and DispId values must stay as declared: early-bound calls use vtable slots
    /// taken from declaration order, and late-bound calls use the DispIds, so reordering, inserting
    /// or removing members sends calls to the wrong server method. ComConversionLoss marks that
    /// some type-library information has no metadata form, as with the raw pointer parameter of
    /// GetRecoveryMacros.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ComConversionLoss()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    [System.Runtime.InteropServices.Guid("a00cad79-7bb8-4f79-bf77-a3de94e9527b")]
    public interface IPlanner {
        
        /// <summary>
        /// DispIds here are not contiguous (3 jumps to 10, 13 to 17, and so on); the gaps must be
        /// kept, because each number must match the server's dispatch table.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetTime();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        short GetTimeSlice();
        
        /// <summary>
        /// Priority and Emergency use C# default values, which the compiler writes into the calling
        /// code. A caller that omits them passes 0 and PP_NORMAL, and the returned short comes
        /// straight from the server.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        short InsertProcess([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ExecutionString, [System.Runtime.InteropServices.InAttribute()] short Priority = 0, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("SCHEDULERLib.SC_EmergencyLevel")] SC_EmergencyLevel Emergency = SC_EmergencyLevel.PP_NORMAL);
        
        /// <summary>
        /// Pause, Restart, Halt and Start take no arguments and return nothing, so any failure
        /// reaches the caller only as a COMException built from the server's HRESULT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Pause();
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Restart();
        
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Halt();
        
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Start();
        
        /// <summary>
        /// The server's value arrives through the marshaler's DateTime conversion, so precision and
        /// range are those of the COM date type, not of DateTime.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.DateTime GetStartTime();
        
        /// <summary>
        /// PID is an int here and in GetSampleName, while CancelProcess and GetProcessStatus take a
        /// short PID, so a caller moving an id between these calls must convert it explicitly.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetSampleCount([System.Runtime.InteropServices.InAttribute()] int PID);
        
        /// <summary>
        /// The returned BSTR is copied into a managed string; Index is passed through unchanged,
        /// with no range check on the managed side.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetSampleName([System.Runtime.InteropServices.InAttribute()] int PID, [System.Runtime.InteropServices.InAttribute()] int Index);
        
        /// <summary>
        /// pRes is filled by the callee and copied back by value into the caller's struct; the
        /// caller gets no reference into server memory.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetPlan([System.Runtime.InteropServices.OutAttribute()] out tagComSResources pRes);
        
        /// <summary>
        /// FileName is converted to a BSTR for the call; how the path is resolved or validated is
        /// up to the server.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SaveSchedule([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string FileName);
        
        /// <summary>
        /// ResetStartTimes is a plain int, not a bool, so the caller passes the number itself;
        /// Iterations defaults to 0 when omitted.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadSchedule([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string FileName, [System.Runtime.InteropServices.InAttribute()] int ResetStartTimes, [System.Runtime.InteropServices.InAttribute()] int Iterations = 0);
        
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Clear();
        
        /// <summary>
        /// Takes a short PID; values from int-typed APIs above 32767 cannot be passed without
        /// narrowing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CancelProcess([System.Runtime.InteropServices.InAttribute()] short PID);
        
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        SC_ProcessStatus GetProcessStatus([System.Runtime.InteropServices.InAttribute()] short PID);
        
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ResetWarningFlag();
        
        /// <summary>
        /// UnmanagedType.Struct on an object return marks it as a VARIANT, so the managed result
        /// may be any type the marshaler maps a VARIANT to, and callers must test its runtime type
        /// before casting.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetComments();
        
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void WasteInstrument([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string CallName);
        
        /// <summary>
        /// Unlike InsertProcess, defaults here come from Optional plus DefaultParameterValue and
        /// DateTimeConstant attributes, which C# also honours at call sites. Omitted arguments give
        /// Priority 0, Emergency PP_NORMAL and BatchNumber 1, while StartTime and Offset both
        /// default to the same tick constant. A caller passing default(DateTime) instead gets a
        /// different value from the omitted-argument case.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        short InsertProcessEx([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ExecutionString, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute(), System.Runtime.InteropServices.DefaultParameterValueAttribute(((short)(0)))] short Priority, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute(), System.Runtime.InteropServices.DefaultParameterValueAttribute(SC_EmergencyLevel.PP_NORMAL), System.Runtime.InteropServices.ComAliasNameAttribute("SCHEDULERLib.SC_EmergencyLevel")] SC_EmergencyLevel Emergency, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute(), System.Runtime.InteropServices.DefaultParameterValueAttribute(1)] int BatchNumber, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute(), System.Runtime.CompilerServices.DateTimeConstantAttribute(599264352000000000L)] System.DateTime StartTime, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute(), System.Runtime.CompilerServices.DateTimeConstantAttribute(599264352000000000L)] System.DateTime Offset);
        
        /// <summary>
        /// ReservedTrue is an int flag and ExtraTime and ExtraTimeFactor are shorts, so values
        /// outside -32768 to 32767 must be narrowed by the caller before the call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UpdateProcess([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string ProcessName, [System.Runtime.InteropServices.InAttribute()] int ReservedTrue, [System.Runtime.InteropServices.InAttribute()] short ExtraTime, [System.Runtime.InteropServices.InAttribute()] short ExtraTimeFactor);
        
        /// <summary>
        /// UpdateConfiguration, LoadRecovery and DeleteRecovery take no input, so whatever state
        /// they work on is kept inside the server object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UpdateConfiguration();
        
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadRecovery();
        
        [System.Runtime.InteropServices.DispIdAttribute(38)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DeleteRecovery();
        
        /// <summary>
        /// The IntPtr is passed by value; the Out attribute cannot change the pointer itself, so
        /// any result is whatever the callee writes at that address. The caller owns that memory
        /// and must know its size and layout, and the marshaler converts nothing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(39)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetRecoveryMacros([System.Runtime.InteropServices.OutAttribute()] System.IntPtr MacroList);
        
        /// <summary>
        /// Returns a separate DateTime from GetStartTime, marshaled in the same way.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(40)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.DateTime GetStartTimeBatch();
        
        /// <summary>
        /// Value is a plain int, passed as given with no managed-side mapping to a bool.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(41)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void KeepSchedule([System.Runtime.InteropServices.InAttribute()] int Value);
        
        /// <summary>
        /// An array return on a COM interface is marshaled as a SAFEARRAY by default, so the
        /// managed array is a copy built from the server's elements and changing it does not affect
        /// the server.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(42)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        SProcessInfo[] GetProcesses([System.Runtime.InteropServices.InAttribute()] int All);

        /// <summary>
        /// Read-only property: only the getter is declared, so the property value comes from a
        /// fresh call to the server on each read.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(43)]
        SC_PlannerStatus Status { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Like Status, each read calls the server and returns its current value, with nothing
        /// cached on the managed side.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(44)]
        SC_PlannerError PlannerError { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Exposed as an int rather than a bool, so callers compare against the numeric value the
        /// server returns.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(45)]
        int Simulation { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; }
    }
    
    /// <summary>
    /// Same vtable and DispId rule as IPlanner: member order and numbers must match the server's
    /// interface exactly, including the gaps after 8 and 11.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    [System.Runtime.InteropServices.Guid("088c562c-b318-4146-8597-b394001fc985")]
    public interface ILoader {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetInstrumentCount();
        
        /// <summary>
        /// Index is marshaled as a VARIANT, so the caller may pass any value the marshaler can turn
        /// into one and the server decides how to read it. The result is an interface pointer
        /// wrapped as Instrument.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Instrument GetInstrument([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Index);
        
        /// <summary>
        /// LoadInstruments and LoadAllInstruments, like the other void members here, report failure
        /// only through a COMException built from the server's HRESULT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadInstruments();
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LoadAllInstruments();
        
        /// <summary>
        /// UnloadInstruments, InitializeInstruments and ShutdownInstruments each take no arguments;
        /// any ordering between them is enforced, if at all, by the server.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UnloadInstruments();
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void InitializeInstruments();
        
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ShutdownInstruments();
        
        /// <summary>
        /// SendCreate and SendEmergencyStop carry no data; each is a single forwarded call with no
        /// managed-side state.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SendCreate();
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SendEmergencyStop();
        
        /// <summary>
        /// Name and Password are each copied into a new BSTR for the call, and the server receives
        /// both as plain strings.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void PropagateUserLogin([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password);
    }
    
    /// <summary>
    /// The only interface here whose members return other objects rather than data: each call hands
    /// back an interface pointer, which the runtime wraps for the caller.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    [System.Runtime.InteropServices.Guid("322bf534-9dcd-4068-9b7f-9e98bc6d3565")]
    public interface IMain {
        
        /// <summary>
        /// The result is marshaled as an interface pointer and exposed as Loader; each call goes to
        /// the server, so whether repeated calls return the same object is up to it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Loader GetLoader();
        
        /// <summary>
        /// Same marshaling as GetLoader: the returned interface pointer is wrapped and typed as
        /// Planner.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Planner GetPlanner();
    }
}

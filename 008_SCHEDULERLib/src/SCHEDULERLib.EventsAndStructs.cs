/*
 * Declares the interop types for talking to a COM scheduler component. Structs use sequential
 * layout and BStr strings so they match native records field for field. Two IDispatch event
 * interfaces receive notifications matched by DispId, and each event method has a delegate of the
 * same signature that .NET handlers can use. Several structs chain into native singly linked lists
 * through IntPtr fields, which the marshaller does not follow, so each Next must be read as a
 * struct in turn, for example with Marshal.PtrToStructure.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SCHEDULERLib
{

	/// <summary>
	/// Pack=4 caps field alignment at four bytes, so the 16-bit PID and BatchNumber sit back to
	/// back between the string pointers.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4), Guid("B8EAC29A-3BEA-45BE-858E-CF904054669D")]
	public struct SProcessInfo
	{
		[MarshalAs(UnmanagedType.BStr)] public string Name;
		public short PID;
		public short BatchNumber;
		[MarshalAs(UnmanagedType.BStr)] public string ExecutionString;
		public SC_ProcessStatus Status;
	}

	/// <summary>
	/// Calls arrive through IDispatch::Invoke and are bound by DispId, not by member order, so
	/// changing a DispId breaks the link to the native sender.
	/// </summary>
	[ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("28A56E42-2B2A-4CF8-93FC-4407D73F25C3")]
	public interface _ILoaderEvents
	{
		/// <summary>
		/// InternalCall means these members have no managed body; the runtime routes the call.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void InstrumentStateChanged([In] int Initialized, [In] int Shutdown);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void InstrumentStartupProgress([In, MarshalAs(UnmanagedType.BStr)] string InfoText, [In] short Percentage);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		void InstrumentsReady();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		void InstrumentsRegistered();
		[MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
		void StatusChanged([In, ComAliasName("SCHEDULERLib.SC_LoaderStatus")] SC_LoaderStatus Status);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
		void InitShutdownProgress([In] short Percentage);
	}

	/// <summary>
	/// Kept out of COM so only .NET subscribers see it; its parameters must stay identical to
	/// InitShutdownProgress for handlers to bind.
	/// </summary>
	[ComVisible(false)]
	public delegate void _ILoaderEvents_InitShutdownProgressEventHandler([In] short Percentage);

	[ComVisible(false)]
	public delegate void _ILoaderEvents_InstrumentStartupProgressEventHandler([In, MarshalAs(UnmanagedType.BStr)] string InfoText, [In] short Percentage);

	[ComVisible(false)]
	public delegate void _ILoaderEvents_InstrumentStateChangedEventHandler([In] int Initialized, [In] int Shutdown);

	[ComVisible(false)]
	public delegate void _ILoaderEvents_InstrumentsReadyEventHandler();

	[ComVisible(false)]
	public delegate void _ILoaderEvents_InstrumentsRegisteredEventHandler();

	[ComVisible(false)]
	public delegate void _ILoaderEvents_StatusChangedEventHandler([In, ComAliasName("SCHEDULERLib.SC_LoaderStatus")] SC_LoaderStatus Status);

	[ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("1256221D-C96F-434A-8427-3E3566E5B640")]
	public interface _IPlannerEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void StatusChanged([In, ComAliasName("SCHEDULERLib.SC_PlannerStatus")] SC_PlannerStatus Status);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void PlannerErrorChanged([In, ComAliasName("SCHEDULERLib.SC_PlannerError")] SC_PlannerError Error);
		/// <summary>
		/// DateTime parameters marshal by default as OLE DATE values, so ExpectedDuration also
		/// arrives as a date value rather than a TimeSpan.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		void PlanChanged([In] DateTime CurrentTime, [In] DateTime ExpectedDuration, [In] int Progress);
		/// <summary>
		/// DispId 5 follows 3 with no 4 declared here; gaps are allowed because binding is by id.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
		void ProcessStatusChanged([In] short PID, [In] SC_ProcessStatus Status);
	}

	[ComVisible(false)]
	public delegate void _IPlannerEvents_PlanChangedEventHandler([In] DateTime CurrentTime, [In] DateTime ExpectedDuration, [In] int Progress);

	[ComVisible(false)]
	public delegate void _IPlannerEvents_PlannerErrorChangedEventHandler([In, ComAliasName("SCHEDULERLib.SC_PlannerError")] SC_PlannerError Error);

	[ComVisible(false)]
	public delegate void _IPlannerEvents_ProcessStatusChangedEventHandler([In] short PID, [In] SC_ProcessStatus Status);

	[ComVisible(false)]
	public delegate void _IPlannerEvents_StatusChangedEventHandler([In, ComAliasName("SCHEDULERLib.SC_PlannerStatus")] SC_PlannerStatus Status);

	/// <summary>
	/// ComConversionLoss marks that pointer fields lost their type information and appear only as
	/// IntPtr.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4), ComConversionLoss]
	public struct tagComSBelegung
	{
		public int Start;
		public int Dauer;
		public int Auslastung;
		/// <summary>
		/// A one-byte field; with Pack=4 the following BStr pointer is aligned up, giving offsets
		/// Start 0, Dauer 4, Auslastung 8, Execute 12, Eintrag 16.
		/// </summary>
		public sbyte Execute;
		[MarshalAs(UnmanagedType.BStr)] public string Eintrag;
		/// <summary>
		/// Raw pointer to the following record in native memory, not a managed reference.
		/// </summary>
		[ComConversionLoss] public IntPtr Next;
	}

	[StructLayout(LayoutKind.Sequential, Pack=4), ComConversionLoss]
	public struct tagComSRecoveryMacro
	{
		public int ID;
		[MarshalAs(UnmanagedType.BStr)] public string Module;
		[MarshalAs(UnmanagedType.BStr)] public string Macro;
		[MarshalAs(UnmanagedType.BStr)] public string Process;
		public int ProcessIteration;
		[MarshalAs(UnmanagedType.BStr)] public string NodeID;
		[MarshalAs(UnmanagedType.BStr)] public string ExecutionString;
		public int ExpectedDuration;
		/// <summary>
		/// Raw pointer whose target type is not recorded here, so it cannot be marshalled
		/// automatically.
		/// </summary>
		[ComConversionLoss] public IntPtr ParameterList;
		[ComConversionLoss] public IntPtr Next;
	}

	[StructLayout(LayoutKind.Sequential, Pack=4), ComConversionLoss]
	public struct tagComSRecoveryMacroParameters
	{
		[MarshalAs(UnmanagedType.BStr)] public string ParamName;
		[MarshalAs(UnmanagedType.BStr)] public string ParamValue;
		[ComConversionLoss] public IntPtr Next;
	}

	[StructLayout(LayoutKind.Sequential, Pack=4), ComConversionLoss]
	public struct tagComSResources
	{
		[MarshalAs(UnmanagedType.BStr)] public string Name;
		[MarshalAs(UnmanagedType.BStr)] public string CallName;
		public int AnzahlPlaetze;
		[ComConversionLoss] public IntPtr Belegung;
		[ComConversionLoss] public IntPtr Next;
	}

	/// <summary>
	/// Values are powers of two, so one instrument can carry several kinds at once, e.g. IT_Module
	/// | IT_Robot = 65. There is no [Flags] attribute, so ToString on 65 prints the number rather
	/// than the names.
	/// </summary>
	public enum tagInstrumentType
	{
		IT_Unknown = 0,
		IT_Module = 1,
		IT_Tool = 2,
		IT_DataFlow = 4,
		IT_Position = 8,
		IT_OnTheFly = 16,
		IT_WorkDuringPause = 32,
		IT_Robot = 64,
		IT_WorktableAffected = 128
	}

	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct tagML_AlphaDesc
	{
		[MarshalAs(UnmanagedType.BStr)] public string Default;
	}

	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct tagML_CheckDesc
	{
		public int Default;
	}

	/// <summary>
	/// Pack=8 lets eight-byte members nested in Description keep their natural alignment instead of
	/// being capped at four.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=8)]
	public struct tagML_Field
	{
		[MarshalAs(UnmanagedType.BStr)] public string Unit;
		[MarshalAs(UnmanagedType.BStr)] public string Hint;
		[MarshalAs(UnmanagedType.BStr)] public string Name;
		public int Lenght;
		public SCHEDULERLib.tagML_FieldDesc Description;
	}

	[StructLayout(LayoutKind.Sequential, Pack=8)]
	public struct tagML_FieldDesc
	{
		public SCHEDULERLib.tagMetaListFieldType Type;
		public SCHEDULERLib.__MIDL___MIDL_itf_Scheduler_0000_0001 tagML_FieldDescUnion;
	}

	[StructLayout(LayoutKind.Sequential, Pack=4), ComConversionLoss]
	public struct tagML_ListDesc
	{
		public int Count;
		[MarshalAs(UnmanagedType.BStr)] public string Default;
		[ComConversionLoss] public IntPtr Values;
	}

	/// <summary>
	/// With Pack=8 the doubles sit at 0, 8 and 16, IsFloat at 24, and the size pads to 32 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=8)]
	public struct tagML_NumericDesc
	{
		public double Default;
		public double Lowest;
		public double Highest;
		public int IsFloat;
	}

	public enum tagMetaListFieldType
	{
		SCML_Alpha = 1,
		SCML_Numeric = 2,
		SCML_List = 3,
		SCML_Blank = 4,
		SCML_Check = 5,
		SCML_Print = 6
	}

	public enum tagProductType
	{
		PT_FACTS = 0,
		PT_EvoWareBasic = 1,
		PT_EvoWarePlus = 2,
		PT_EvoWareConfig = 3
	}

	public enum tagSC_EmergencyLevel
	{
		PP_NORMAL = 0,
		PP_EMERGENCY = 1,
		PP_HIGHEMERGENCY = 2
	}

	/// <summary>
	/// Each state is a separate bit, so a mask such as LS_INITIALIZING | LS_INITIALIZED (24) can
	/// test several states in one comparison.
	/// </summary>
	public enum tagSC_LoaderStatus
	{
		LS_NOINTRUMENTS = 1,
		LS_LOADING = 2,
		LS_NOTINITIALIZED = 4,
		LS_INITIALIZING = 8,
		LS_INITIALIZED = 16,
		LS_SHUTTINGDOWN = 32,
		LS_SHUTDOWN = 64,
		LS_UNLOADING = 128
	}

	/// <summary>
	/// Plain sequential codes rather than bits, so compare with equality, not masks.
	/// </summary>
	public enum tagSC_PlannerError
	{
		PE_NOERROR = 0,
		PE_RESOURCEMISSING = 1,
		PE_DEADLOCK = 2,
		PE_EXECUTIONERROR = 3,
		PE_TIMEVIOLATION = 4,
		PE_STOPPED = 5
	}

	/// <summary>
	/// Bits 1 to 128 repeat the loader states with the same meanings by name; 256, 512 and 1024 add
	/// run and pause states on higher bits.
	/// </summary>
	public enum tagSC_PlannerStatus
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
		PS_PAUSED = 1024
	}

}

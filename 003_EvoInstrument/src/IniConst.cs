/*
 * Gathers the section and key names of the ini files as string constants, so that each name is
 * spelled in one place and callers cannot drift apart in spelling.
 */
namespace EvoInstrument
{
	/// <summary>
	/// Definitions of Section and Keys of Inifiles
	/// </summary>
	public class IniConst
	{
		//-- TRAC.INI ---------------------------------------------
		public const string MCPMODULES	= "MCPModules";
		public const string ITEMS		= "items";
		/// <summary>
		/// Unlike its neighbours, TRAC holds a file name rather than a section or key name.
		/// </summary>
		public const string TRAC		= "TRAC.INI";
		public const string ITEM		= "item";
		public const string ITEMCALL	= "itemcall";

		public const string MACROS			= "Macros";
		public const string PARAMETER		= "Parameter";
		public const string LOADACTIONS		= "LoadActions";
		public const string FREEACTIONS		= "FreeActions";
		public const string MACRO			= "macro";
		public const string VARIABLE		= "Variable";
		public const string NAME			= "Name";

		public const string SETTINGS		= "Settings";
		public const string DEFAULTLF		= "DefaultLoadFreeAction";
		// This Keyword indicates the start of the ExecList in the trac.C.
		public const string EXE_PARAM_TYPENAME	= "<ExecParam>";
		// This keyword demarcates the end of the ExecList embedded in the trac.c.
		public const string EXE_PARAM_END	= "<ExecParamEnd>";

		public const string DATAFACE		= "Dataface";
		public const string SAMPLETYPE		= "SampleType";
		public const string LOCATIONTYPE	= "LocationType";
		public const string RACKTYPE		= "RackType";
		
		public const string MODULE		= "Module";
		public const string DISPLAYNAME	= "DisplayName";

		/// <summary>
		/// The constant's name differs from the key text it holds, so search for the string value
		/// when tracing this key in an ini file.
		/// </summary>
		public const string TIMEOUT		= "ResponseTimeout";

		public const string MCS			= "MCS";
		public const string CLASS		= "Class";
		public const string PARENT		= "Parent";
		public const string SLOT		= "Slot";
		public const string POSITIONS	= "Positions";

		public const string INCUBATOR	= "Incubator";

		public const string	RESOURCES	= "Resources";

		public const string SCHEDULER	= "Scheduler";
		public const string TIMESLICE	= "Timeslice";

		public const string REPORT		= "Report";

		public const string COMMUNICATION	= "Communication";
		/// <summary>
		/// InitTimeout is a separate key from the ResponseTimeout held by TIMEOUT, so changing one
		/// leaves the other untouched.
		/// </summary>
		public const string INITTIMEOUT		= "InitTimeout";
	}
}

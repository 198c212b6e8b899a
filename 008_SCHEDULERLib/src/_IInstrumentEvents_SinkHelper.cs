using System.ComponentModel.Design;
using System.Runtime.InteropServices;
namespace SCHEDULERLib
{
	/// <summary>
	/// Sink helper is a helper object used to catch events for SchedulerLIB._IInstrumentEvents
	/// </summary>
	[ClassInterfaceAttribute(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IInstrumentEvents_SinkHelper : _IInstrumentEvents
	{
		/// <summary>
		/// Holds the connection cookie only; this sink has no delegates, so it forwards no events.
		/// </summary>
		public int m_dwCookie;
		internal _IInstrumentEvents_SinkHelper()
		{
			m_dwCookie = 0;
		}
	}
}

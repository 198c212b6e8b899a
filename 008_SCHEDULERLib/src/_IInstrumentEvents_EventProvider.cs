/*
 * Holds the COM connection-point state for the _IInstrumentEvents source. The constructor keeps
 * the source object as an IConnectionPointContainer, and Init later looks up the connection point
 * for a fixed interface GUID and starts an empty sink-helper list.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;

namespace SCHEDULERLib
{

	// Summary:
	//     Provides connection point services for the _IInstrumentEvents interface.
	[StructLayout(LayoutKind.Sequential , CharSet=CharSet.Auto)]
    [ClassInterface(ClassInterfaceType.None)]
	internal sealed partial class _IInstrumentEvents_EventProvider : _IInstrumentEvents_Event, IDisposable
	{
		private IConnectionPointContainer m_ConnectionPointContainer;
		private ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;
		private void Init()
		{
			IConnectionPoint tmp;
			Guid tmp2 = new Guid (0x60E52255, 0x9A9B, 0x4BB1, 0x88, 0x5A, 0x89, 0x67, 0x88, 0x30, 0xDD, 0xBE);
			m_ConnectionPointContainer.FindConnectionPoint (ref tmp2, out tmp);
			m_ConnectionPoint = tmp;
			m_aEventSinkHelpers = new ArrayList ();
		}
		public _IInstrumentEvents_EventProvider(object container)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer)container;
		}
		[PermissionSet(SecurityAction.Demand , Name="FullTrust")]
		public void Dispose()
		{
			// Calls Finalize directly, then GC.SuppressFinalize stops the runtime from running the
			// finalizer again during collection.
			Finalize ();
			GC.SuppressFinalize (this);
		}
	}
}

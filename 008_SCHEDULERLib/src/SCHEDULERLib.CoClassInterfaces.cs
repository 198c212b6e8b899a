/*
 * Declares the COM interop types through which .NET code creates the Scheduler objects and
 * subscribes to their events. The CoClass attribute on Main, Planner and Loader lets C# code write
 * new Loader() and get an instance of the matching class. The ComEventInterface attribute maps
 * each .NET event interface to a COM source interface and to the provider type that turns event
 * add and remove calls into connection-point advice. Each provider's explicit events forward to
 * its add_ and remove_ methods, and its Finalize unadvises each sink still listed, by cookie, then
 * releases the connection point.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace SCHEDULERLib
{
	// Coclass and event interfaces of the Scheduler type library that the rest of this
	// interop assembly names.

	[ComImport, Guid("322BF534-9DCD-4068-9B7F-9E98BC6D3565"), CoClass(typeof(MainClass))]
	public interface Main : IMain
	{
	}

	/// <summary>
	/// Joins the planner methods and the planner events in one type that can be created with new.
	/// </summary>
	[ComImport, Guid("A00CAD79-7BB8-4F79-BF77-A3DE94E9527B"), CoClass(typeof(PlannerClass))]
	public interface Planner : IPlanner, _IPlannerEvents_Event
	{
	}

	[ComImport, Guid("088C562C-B318-4146-8597-B394001FC985"), CoClass(typeof(LoaderClass))]
	public interface Loader : ILoader, _ILoaderEvents_Event
	{
	}

	/// <summary>
	/// Returned by ILoader.GetInstrument; its events come through _IInstrumentEvents.
	/// </summary>
	public interface Instrument : _IInstrumentEvents_Event
	{
	}

	/// <summary>
	/// A dispatch-only source interface with no members declared here.
	/// </summary>
	[ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("60E52255-9A9B-4BB1-885A-89678830DDBE")]
	public interface _IInstrumentEvents
	{
	}

	/// <summary>
	/// When a Scheduler object is used through this interface, the runtime creates the named
	/// provider to carry out event add and remove calls.
	/// </summary>
	[ComVisible(false), ComEventInterface(typeof(_IInstrumentEvents), typeof(_IInstrumentEvents_EventProvider))]
	public interface _IInstrumentEvents_Event
	{
	}

	[ComVisible(false), ComEventInterface(typeof(_ILoaderEvents), typeof(_ILoaderEvents_EventProvider))]
	public interface _ILoaderEvents_Event
	{
		/// <summary>
		/// Subscribing to any of these goes through _ILoaderEvents_EventProvider, which advises a
		/// sink on the object's connection point.
		/// </summary>
		event _ILoaderEvents_InstrumentStateChangedEventHandler InstrumentStateChanged;
		event _ILoaderEvents_InstrumentStartupProgressEventHandler InstrumentStartupProgress;
		event _ILoaderEvents_InstrumentsReadyEventHandler InstrumentsReady;
		event _ILoaderEvents_InstrumentsRegisteredEventHandler InstrumentsRegistered;
		event _ILoaderEvents_StatusChangedEventHandler StatusChanged;
		event _ILoaderEvents_InitShutdownProgressEventHandler InitShutdownProgress;
	}

	[ComVisible(false), ComEventInterface(typeof(_IPlannerEvents), typeof(_IPlannerEvents_EventProvider))]
	public interface _IPlannerEvents_Event
	{
		event _IPlannerEvents_StatusChangedEventHandler StatusChanged;
		event _IPlannerEvents_PlannerErrorChangedEventHandler PlannerErrorChanged;
		event _IPlannerEvents_PlanChangedEventHandler PlanChanged;
		event _IPlannerEvents_ProcessStatusChangedEventHandler ProcessStatusChanged;
	}

	/// <summary>
	/// Union of tagML_FieldDesc; which member is valid depends on its Type. Only the blittable
	/// descriptors overlap here.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack=8)]
	public struct __MIDL___MIDL_itf_Scheduler_0000_0001
	{
		/// <summary>
		/// Both members start at offset 0, so writing Check overwrites the bytes of Numeric; read
		/// only the member that matches the descriptor's Type.
		/// </summary>
		[FieldOffset(0)] public tagML_NumericDesc Numeric;
		[FieldOffset(0)] public tagML_CheckDesc Check;
	}

	internal sealed partial class _ILoaderEvents_EventProvider
	{
		/// <summary>
		/// Explicit implementations so the events exist only through _ILoaderEvents_Event; each one
		/// forwards to the provider's matching add_ or remove_ method.
		/// </summary>
		event _ILoaderEvents_InstrumentStateChangedEventHandler _ILoaderEvents_Event.InstrumentStateChanged { add { add_InstrumentStateChanged(value); } remove { remove_InstrumentStateChanged(value); } }
		event _ILoaderEvents_InstrumentStartupProgressEventHandler _ILoaderEvents_Event.InstrumentStartupProgress { add { add_InstrumentStartupProgress(value); } remove { remove_InstrumentStartupProgress(value); } }
		event _ILoaderEvents_InstrumentsReadyEventHandler _ILoaderEvents_Event.InstrumentsReady { add { add_InstrumentsReady(value); } remove { remove_InstrumentsReady(value); } }
		event _ILoaderEvents_InstrumentsRegisteredEventHandler _ILoaderEvents_Event.InstrumentsRegistered { add { add_InstrumentsRegistered(value); } remove { remove_InstrumentsRegistered(value); } }
		event _ILoaderEvents_StatusChangedEventHandler _ILoaderEvents_Event.StatusChanged { add { add_StatusChanged(value); } remove { remove_StatusChanged(value); } }
		event _ILoaderEvents_InitShutdownProgressEventHandler _ILoaderEvents_Event.InitShutdownProgress { add { add_InitShutdownProgress(value); } remove { remove_InitShutdownProgress(value); } }

		/// <summary>
		/// Unadvises every sink still attached and releases the connection point.
		/// </summary>
		private void Finalize()
		{
			// The lock is held during teardown, so any code that locks the same provider object
			// cannot change the sink list at the same time.
			Monitor.Enter (this);
			// Any exception during teardown is caught and discarded, so finalization does not
			// throw; the lock is still released in finally.
			try
			{
				// A null connection point means there is nothing left to tear down, so a second
				// run does nothing.
				if (m_ConnectionPoint != null)
				{
					foreach (_ILoaderEvents_SinkHelper sink in m_aEventSinkHelpers)
					{
						// Each sink gives back the cookie it received when it was advised.
						m_ConnectionPoint.Unadvise (sink.m_dwCookie);
					}
					Marshal.ReleaseComObject (m_ConnectionPoint);
					m_ConnectionPoint = null;
					// Clearing both fields makes any later run of this method a no-op.
					m_aEventSinkHelpers = null;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Runs even after an exception, so the lock is never left held.
				Monitor.Exit (this);
			}
		}
	}

	internal sealed partial class _IPlannerEvents_EventProvider
	{
		/// <summary>
		/// Same forwarding scheme as the loader provider, here for the four planner events.
		/// </summary>
		event _IPlannerEvents_StatusChangedEventHandler _IPlannerEvents_Event.StatusChanged { add { add_StatusChanged(value); } remove { remove_StatusChanged(value); } }
		event _IPlannerEvents_PlannerErrorChangedEventHandler _IPlannerEvents_Event.PlannerErrorChanged { add { add_PlannerErrorChanged(value); } remove { remove_PlannerErrorChanged(value); } }
		event _IPlannerEvents_PlanChangedEventHandler _IPlannerEvents_Event.PlanChanged { add { add_PlanChanged(value); } remove { remove_PlanChanged(value); } }
		event _IPlannerEvents_ProcessStatusChangedEventHandler _IPlannerEvents_Event.ProcessStatusChanged { add { add_ProcessStatusChanged(value); } remove { remove_ProcessStatusChanged(value); } }

		/// <summary>
		/// Unadvises every sink still attached and releases the connection point.
		/// </summary>
		private void Finalize()
		{
			// Same locked teardown as the loader provider.
			Monitor.Enter (this);
			try
			{
				// Skipped when already torn down.
				if (m_ConnectionPoint != null)
				{
					foreach (_IPlannerEvents_SinkHelper sink in m_aEventSinkHelpers)
					{
						m_ConnectionPoint.Unadvise (sink.m_dwCookie);
					}
					Marshal.ReleaseComObject (m_ConnectionPoint);
					m_ConnectionPoint = null;
					m_aEventSinkHelpers = null;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
	}

	internal sealed partial class _IInstrumentEvents_EventProvider
	{
		/// <summary>
		/// Unadvises every sink still attached and releases the connection point.
		/// </summary>
		private void Finalize()
		{
			// This teardown takes no lock and catches nothing, so an exception from Unadvise ends
			// the loop and propagates, leaving the connection point unreleased.
			if (m_ConnectionPoint != null)
			{
				foreach (_IInstrumentEvents_SinkHelper sink in m_aEventSinkHelpers)
				{
					m_ConnectionPoint.Unadvise (sink.m_dwCookie);
				}
				Marshal.ReleaseComObject (m_ConnectionPoint);
				m_ConnectionPoint = null;
				m_aEventSinkHelpers = null;
			}
		}
	}
}

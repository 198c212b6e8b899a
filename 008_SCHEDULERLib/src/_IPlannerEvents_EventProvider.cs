/*
 * Connects four planner events from a COM source to .NET delegates through one lazily found
 * connection point. Each add_ method, under the lock on this object, runs Init when no connection
 * point is held, then advises a new _IPlannerEvents_SinkHelper and keeps it in a shared list with
 * its cookie and handler. Each remove_ method unadvises the first helper whose field for that
 * event equals the handler. When that helper was the last of any event, it releases the connection
 * point and sets the list to null.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using System.Threading;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;

namespace SCHEDULERLib
{

	// Summary:
	//     Provides connection point services for the _IPlannerEvents interface.
	[StructLayout(LayoutKind.Sequential , CharSet=CharSet.Auto)]
    [ClassInterface(ClassInterfaceType.None)]
	internal sealed partial class _IPlannerEvents_EventProvider : _IPlannerEvents_Event, IDisposable
	{
		private IConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// Holds the helpers of all four events, so each entry has only one event's delegate field
		/// set. It is null before Init and after the last removal.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// A null value means nothing is advised, and the add_ methods test this field to decide
		/// whether to call Init.
		/// </summary>
		private IConnectionPoint m_ConnectionPoint;
		/// <summary>
		/// Sets the connection point and a fresh helper list together. If FindConnectionPoint
		/// throws, the field stays null and the next add retries.
		/// </summary>
		private void Init()
		{
			IConnectionPoint tmp;
			Guid tmp2 = new Guid (0x1256221D, 0xC96F, 0x434A, 0x84, 0x27, 0x3E, 0x35, 0x66, 0xE5, 0xB6, 0x40);
			m_ConnectionPointContainer.FindConnectionPoint (ref tmp2, out tmp);
			m_ConnectionPoint = tmp;
			m_aEventSinkHelpers = new ArrayList ();
		}
		/// <summary>
		/// Adding one handler twice advises two sinks with two cookies, so it takes two removes to
		/// undo both.
		/// </summary>
		public void add_StatusChanged(_IPlannerEvents_StatusChangedEventHandler handler)
		{
			// Locking this object keeps the null check, Init, Advise and the list update from
			// interleaving with other adds and removes.
			Monitor.Enter (this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init ();
				}
				_IPlannerEvents_SinkHelper _IPlannerEvents_SinkHelper = new _IPlannerEvents_SinkHelper ();
				int cookie = 0;
				// Advise runs before the helper is added to the list. If Advise throws, the list
				// is left as it was.
				m_ConnectionPoint.Advise (_IPlannerEvents_SinkHelper, out cookie);
				_IPlannerEvents_SinkHelper.m_dwCookie = cookie;
				_IPlannerEvents_SinkHelper.m_StatusChangedDelegate = handler;
				m_aEventSinkHelpers.Add (_IPlannerEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
		/// <summary>
		/// Removes only the earliest matching helper. A missing handler, or a call before any add,
		/// changes nothing.
		/// </summary>
		public void remove_StatusChanged(_IPlannerEvents_StatusChangedEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					int num = 0;
					if (count > 0)
					{
						_IPlannerEvents_SinkHelper _IPlannerEvents_SinkHelper;
						while (true)
						{
							_IPlannerEvents_SinkHelper = (_IPlannerEvents_SinkHelper)m_aEventSinkHelpers [num];
							// Helpers for the other planner events have this field null, so they
							// are skipped.
							if (_IPlannerEvents_SinkHelper.m_StatusChangedDelegate != null && _IPlannerEvents_SinkHelper.m_StatusChangedDelegate.Equals (handler))
							{
								break;
							}
							num++;
							if (num >= count)
							{
								return;
							}
						}
						// The index is the one reached in the scan. Count is still the size before
						// removal, and the teardown check below depends on that.
						m_aEventSinkHelpers.RemoveAt (num);
						m_ConnectionPoint.Unadvise (_IPlannerEvents_SinkHelper.m_dwCookie);
						// Takes the cookie saved at add time to detach this sink from the COM
						// source.
						if (count == 1)
						{
							// For example, with helpers [A, B], removing A leaves count at 2 and
							// keeps the connection. Removing B afterward sees count 1, releases
							// the connection point and empties the state, so the next add calls
							// Init again.
							Marshal.ReleaseComObject (m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
					}
				}
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Works the same way as add_StatusChanged, with the handler stored in the
        /// PlannerErrorChanged field.
        /// </summary>
        public void add_PlannerErrorChanged(_IPlannerEvents_PlannerErrorChangedEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init ();
				}
				_IPlannerEvents_SinkHelper _IPlannerEvents_SinkHelper = new _IPlannerEvents_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise (_IPlannerEvents_SinkHelper, out cookie);
				_IPlannerEvents_SinkHelper.m_dwCookie = cookie;
				_IPlannerEvents_SinkHelper.m_PlannerErrorChangedDelegate = handler;
				m_aEventSinkHelpers.Add (_IPlannerEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Matches on the PlannerErrorChanged field. The teardown on count == 1 counts helpers from
        /// all events.
        /// </summary>
        public void remove_PlannerErrorChanged(_IPlannerEvents_PlannerErrorChangedEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					int num = 0;
					if (count > 0)
					{
						_IPlannerEvents_SinkHelper _IPlannerEvents_SinkHelper;
						while (true)
						{
							_IPlannerEvents_SinkHelper = (_IPlannerEvents_SinkHelper)m_aEventSinkHelpers [num];
							if (_IPlannerEvents_SinkHelper.m_PlannerErrorChangedDelegate != null && _IPlannerEvents_SinkHelper.m_PlannerErrorChangedDelegate.Equals (handler))
							{
								break;
							}
							num++;
							if (num >= count)
							{
								return;
							}
						}
						m_aEventSinkHelpers.RemoveAt (num);
						m_ConnectionPoint.Unadvise (_IPlannerEvents_SinkHelper.m_dwCookie);
						if (count == 1)
						{
							Marshal.ReleaseComObject (m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
					}
				}
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Works the same way as the other add_ methods, with the handler stored in the PlanChanged
        /// field.
        /// </summary>
        public void add_PlanChanged(_IPlannerEvents_PlanChangedEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init ();
				}
				_IPlannerEvents_SinkHelper _IPlannerEvents_SinkHelper = new _IPlannerEvents_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise (_IPlannerEvents_SinkHelper, out cookie);
				_IPlannerEvents_SinkHelper.m_dwCookie = cookie;
				_IPlannerEvents_SinkHelper.m_PlanChangedDelegate = handler;
				m_aEventSinkHelpers.Add (_IPlannerEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Matches only helpers whose PlanChanged field equals the handler, and removes the first
        /// one found.
        /// </summary>
        public void remove_PlanChanged(_IPlannerEvents_PlanChangedEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					int num = 0;
					if (count > 0)
					{
						_IPlannerEvents_SinkHelper _IPlannerEvents_SinkHelper;
						while (true)
						{
							_IPlannerEvents_SinkHelper = (_IPlannerEvents_SinkHelper)m_aEventSinkHelpers [num];
							if (_IPlannerEvents_SinkHelper.m_PlanChangedDelegate != null && _IPlannerEvents_SinkHelper.m_PlanChangedDelegate.Equals (handler))
							{
								break;
							}
							num++;
							if (num >= count)
							{
								return;
							}
						}
						m_aEventSinkHelpers.RemoveAt (num);
						m_ConnectionPoint.Unadvise (_IPlannerEvents_SinkHelper.m_dwCookie);
						if (count == 1)
						{
							Marshal.ReleaseComObject (m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
					}
				}
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Works the same way as the other add_ methods, with the handler stored in the
        /// ProcessStatusChanged field.
        /// </summary>
        public void add_ProcessStatusChanged(_IPlannerEvents_ProcessStatusChangedEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init ();
				}
				_IPlannerEvents_SinkHelper _IPlannerEvents_SinkHelper = new _IPlannerEvents_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise (_IPlannerEvents_SinkHelper, out cookie);
				_IPlannerEvents_SinkHelper.m_dwCookie = cookie;
				_IPlannerEvents_SinkHelper.m_ProcessStatusChangedDelegate = handler;
				m_aEventSinkHelpers.Add (_IPlannerEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Matches only helpers whose ProcessStatusChanged field equals the handler, and removes
        /// the first one found.
        /// </summary>
        public void remove_ProcessStatusChanged(_IPlannerEvents_ProcessStatusChangedEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					int num = 0;
					if (count > 0)
					{
						_IPlannerEvents_SinkHelper _IPlannerEvents_SinkHelper;
						while (true)
						{
							_IPlannerEvents_SinkHelper = (_IPlannerEvents_SinkHelper)m_aEventSinkHelpers [num];
							if (_IPlannerEvents_SinkHelper.m_ProcessStatusChangedDelegate != null && _IPlannerEvents_SinkHelper.m_ProcessStatusChangedDelegate.Equals (handler))
							{
								break;
							}
							num++;
							if (num >= count)
							{
								return;
							}
						}
						m_aEventSinkHelpers.RemoveAt (num);
						m_ConnectionPoint.Unadvise (_IPlannerEvents_SinkHelper.m_dwCookie);
						if (count == 1)
						{
							Marshal.ReleaseComObject (m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
					}
				}
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
		/// <summary>
		/// Only casts and stores the container, and it throws if the object does not implement
		/// IConnectionPointContainer. The connection point is looked up on the first add.
		/// </summary>
		public _IPlannerEvents_EventProvider(object container)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer)container;
		}
		[PermissionSet(SecurityAction.Demand , Name="FullTrust")]
		public void Dispose()
		{
			// Calls Finalize directly, then GC.SuppressFinalize keeps the runtime from running the
			// finalizer a second time.
			Finalize ();
			GC.SuppressFinalize (this);
		}
	}
}

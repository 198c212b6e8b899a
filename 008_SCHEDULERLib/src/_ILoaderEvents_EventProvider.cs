/*
 * Connects six loader events from a COM source to .NET delegates. Each add_ method takes the lock
 * on this object. On first use it runs Init to find the connection point. It then advises a new
 * _ILoaderEvents_SinkHelper and records the helper, its cookie and its handler in one shared list.
 * Each remove_ method finds the first helper holding that handler for its event and unadvises it
 * by cookie. When that helper was the last one, it releases the connection point and drops the
 * list, so the next add starts over with Init.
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
	//     Provides connection point services for the _ILoaderEvents interface.
	[StructLayout(LayoutKind.Sequential , CharSet=CharSet.Auto)]
    [ClassInterface(ClassInterfaceType.None)]
	internal sealed partial class _ILoaderEvents_EventProvider : _ILoaderEvents_Event, IDisposable
	{
		/// <summary>
		/// Set once by the constructor and used only by Init to look up the connection point.
		/// </summary>
		private IConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// One list for the helpers of all six events, so each helper has just one event's delegate
		/// field set. It is null until Init runs and again after the last helper is removed.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// A null value means no sink is advised. Every add_ method checks this field to decide
		/// whether Init must run first.
		/// </summary>
		private IConnectionPoint m_ConnectionPoint;
		/// <summary>
		/// Called under the lock from the add_ methods. It both finds the connection point and
		/// replaces the helper list, so the two fields go from null to set together.
		/// </summary>
		private void Init()
		{
			IConnectionPoint tmp;
			Guid tmp2 = new Guid (0x28A56E42, 0x2B2A, 0x4CF8, 0x93, 0xFC, 0x44, 7, 0xD7, 0x3F, 0x25, 0xC3);
			// A failing HRESULT from FindConnectionPoint surfaces as an exception before
			// m_ConnectionPoint is assigned. The field stays null, and the next add tries Init
			// again.
			m_ConnectionPointContainer.FindConnectionPoint (ref tmp2, out tmp);
			m_ConnectionPoint = tmp;
			m_aEventSinkHelpers = new ArrayList ();
		}
		/// <summary>
		/// Each call advises a separate sink, even for a handler already added. Adding the same
		/// handler twice therefore creates two cookies and two list entries, and it takes two
		/// removes to undo them.
		/// </summary>
		public void add_InstrumentStateChanged(_ILoaderEvents_InstrumentStateChangedEventHandler handler)
		{
			// Entering the lock on this object serializes every add and remove, so the null check,
			// Init and the list update cannot interleave across threads.
			Monitor.Enter (this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init ();
				}
				_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper = new _ILoaderEvents_SinkHelper ();
				int cookie = 0;
				// The sink is advised before it is put in the list. If Advise throws, nothing is
				// recorded, and the list still holds only advised helpers.
				m_ConnectionPoint.Advise (_ILoaderEvents_SinkHelper, out cookie);
				// The cookie is kept on the helper because it is the only handle that Unadvise
				// accepts later.
				_ILoaderEvents_SinkHelper.m_dwCookie = cookie;
				_ILoaderEvents_SinkHelper.m_InstrumentStateChangedDelegate = handler;
				m_aEventSinkHelpers.Add (_ILoaderEvents_SinkHelper);
			}
			finally
			{
				// Because the exit is in finally, the lock is released even when Init or Advise
				// throws.
				Monitor.Exit (this);
			}
		}
		/// <summary>
		/// Removes at most one registration, the earliest added one whose InstrumentStateChanged
		/// delegate equals the handler. Delegate.Equals compares target and method. A handler that
		/// is not found, or a call made before any add, leaves everything unchanged.
		/// </summary>
		public void remove_InstrumentStateChanged(_ILoaderEvents_InstrumentStateChangedEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				// The list is null before the first add and after the last remove, and in both
				// cases there is nothing to unadvise.
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					int num = 0;
					if (count > 0)
					{
						_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper;
						while (true)
						{
							_ILoaderEvents_SinkHelper = (_ILoaderEvents_SinkHelper)m_aEventSinkHelpers [num];
							// The null check skips helpers that were created for the other five
							// events, because those helpers leave this field unset.
							if (_ILoaderEvents_SinkHelper.m_InstrumentStateChangedDelegate != null && _ILoaderEvents_SinkHelper.m_InstrumentStateChangedDelegate.Equals (handler))
							{
								break;
							}
							num++;
							// If all count entries are scanned with no match, the method returns,
							// and the finally block still releases the lock.
							if (num >= count)
							{
								return;
							}
						}
						m_aEventSinkHelpers.RemoveAt (num);
						m_ConnectionPoint.Unadvise (_ILoaderEvents_SinkHelper.m_dwCookie);
						// Here count is the size before RemoveAt. For example, with helpers [A,
						// B], removing B scans index 0 and then 1, sees count 2, and keeps the
						// connection. A later removal of A sees count 1 and tears it down.
						if (count == 1)
						{
							// The connection point is released and the list is set to null. The
							// next add then finds m_ConnectionPoint null and calls Init for a
							// fresh lookup.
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
        /// Works the same way as add_InstrumentStateChanged but stores the handler in the helper's
        /// InstrumentStartupProgress field.
        /// </summary>
        public void add_InstrumentStartupProgress(_ILoaderEvents_InstrumentStartupProgressEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init ();
				}
				_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper = new _ILoaderEvents_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise (_ILoaderEvents_SinkHelper, out cookie);
				_ILoaderEvents_SinkHelper.m_dwCookie = cookie;
				_ILoaderEvents_SinkHelper.m_InstrumentStartupProgressDelegate = handler;
				m_aEventSinkHelpers.Add (_ILoaderEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Works the same way as remove_InstrumentStateChanged but matches on the
        /// InstrumentStartupProgress field. Removing the last helper of any event releases the
        /// connection point.
        /// </summary>
        public void remove_InstrumentStartupProgress(_ILoaderEvents_InstrumentStartupProgressEventHandler handler)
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
						_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper;
						while (true)
						{
							_ILoaderEvents_SinkHelper = (_ILoaderEvents_SinkHelper)m_aEventSinkHelpers [num];
							if (_ILoaderEvents_SinkHelper.m_InstrumentStartupProgressDelegate != null && _ILoaderEvents_SinkHelper.m_InstrumentStartupProgressDelegate.Equals (handler))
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
						m_ConnectionPoint.Unadvise (_ILoaderEvents_SinkHelper.m_dwCookie);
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
        /// InstrumentsReady field.
        /// </summary>
        public void add_InstrumentsReady(_ILoaderEvents_InstrumentsReadyEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init ();
				}
				_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper = new _ILoaderEvents_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise (_ILoaderEvents_SinkHelper, out cookie);
				_ILoaderEvents_SinkHelper.m_dwCookie = cookie;
				_ILoaderEvents_SinkHelper.m_InstrumentsReadyDelegate = handler;
				m_aEventSinkHelpers.Add (_ILoaderEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Matches only helpers whose InstrumentsReady field equals the handler, and removes the
        /// first one found.
        /// </summary>
        public void remove_InstrumentsReady(_ILoaderEvents_InstrumentsReadyEventHandler handler)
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
						_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper;
						while (true)
						{
							_ILoaderEvents_SinkHelper = (_ILoaderEvents_SinkHelper)m_aEventSinkHelpers [num];
							if (_ILoaderEvents_SinkHelper.m_InstrumentsReadyDelegate != null && _ILoaderEvents_SinkHelper.m_InstrumentsReadyDelegate.Equals (handler))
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
						m_ConnectionPoint.Unadvise (_ILoaderEvents_SinkHelper.m_dwCookie);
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
        /// InstrumentsRegistered field.
        /// </summary>
        public void add_InstrumentsRegistered(_ILoaderEvents_InstrumentsRegisteredEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init ();
				}
				_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper = new _ILoaderEvents_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise (_ILoaderEvents_SinkHelper, out cookie);
				_ILoaderEvents_SinkHelper.m_dwCookie = cookie;
				_ILoaderEvents_SinkHelper.m_InstrumentsRegisteredDelegate = handler;
				m_aEventSinkHelpers.Add (_ILoaderEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Matches only helpers whose InstrumentsRegistered field equals the handler. The count ==
        /// 1 teardown counts helpers from every event, not only this one.
        /// </summary>
        public void remove_InstrumentsRegistered(_ILoaderEvents_InstrumentsRegisteredEventHandler handler)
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
						_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper;
						while (true)
						{
							_ILoaderEvents_SinkHelper = (_ILoaderEvents_SinkHelper)m_aEventSinkHelpers [num];
							if (_ILoaderEvents_SinkHelper.m_InstrumentsRegisteredDelegate != null && _ILoaderEvents_SinkHelper.m_InstrumentsRegisteredDelegate.Equals (handler))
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
						m_ConnectionPoint.Unadvise (_ILoaderEvents_SinkHelper.m_dwCookie);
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
        /// StatusChanged field.
        /// </summary>
        public void add_StatusChanged(_ILoaderEvents_StatusChangedEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init ();
				}
				_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper = new _ILoaderEvents_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise (_ILoaderEvents_SinkHelper, out cookie);
				_ILoaderEvents_SinkHelper.m_dwCookie = cookie;
				_ILoaderEvents_SinkHelper.m_StatusChangedDelegate = handler;
				m_aEventSinkHelpers.Add (_ILoaderEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Matches only helpers whose StatusChanged field equals the handler, and removes the first
        /// one found.
        /// </summary>
        public void remove_StatusChanged(_ILoaderEvents_StatusChangedEventHandler handler)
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
						_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper;
						while (true)
						{
							_ILoaderEvents_SinkHelper = (_ILoaderEvents_SinkHelper)m_aEventSinkHelpers [num];
							if (_ILoaderEvents_SinkHelper.m_StatusChangedDelegate != null && _ILoaderEvents_SinkHelper.m_StatusChangedDelegate.Equals (handler))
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
						m_ConnectionPoint.Unadvise (_ILoaderEvents_SinkHelper.m_dwCookie);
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
        /// InitShutdownProgress field.
        /// </summary>
        public void add_InitShutdownProgress(_ILoaderEvents_InitShutdownProgressEventHandler handler)
		{
			Monitor.Enter (this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init ();
				}
				_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper = new _ILoaderEvents_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise (_ILoaderEvents_SinkHelper, out cookie);
				_ILoaderEvents_SinkHelper.m_dwCookie = cookie;
				_ILoaderEvents_SinkHelper.m_InitShutdownProgressDelegate = handler;
				m_aEventSinkHelpers.Add (_ILoaderEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit (this);
			}
		}
        /// <summary>
        /// Matches only helpers whose InitShutdownProgress field equals the handler, and removes
        /// the first one found.
        /// </summary>
        public void remove_InitShutdownProgress(_ILoaderEvents_InitShutdownProgressEventHandler handler)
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
						_ILoaderEvents_SinkHelper _ILoaderEvents_SinkHelper;
						while (true)
						{
							_ILoaderEvents_SinkHelper = (_ILoaderEvents_SinkHelper)m_aEventSinkHelpers [num];
							if (_ILoaderEvents_SinkHelper.m_InitShutdownProgressDelegate != null && _ILoaderEvents_SinkHelper.m_InitShutdownProgressDelegate.Equals (handler))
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
						m_ConnectionPoint.Unadvise (_ILoaderEvents_SinkHelper.m_dwCookie);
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
		/// IConnectionPointContainer. No COM lookup happens until the first add.
		/// </summary>
		public _ILoaderEvents_EventProvider(object container)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer)container;
		}
		[PermissionSet(SecurityAction.Demand , Name="FullTrust")]
		public void Dispose()
		{
			// Calls Finalize directly, then GC.SuppressFinalize stops the runtime from running the
			// finalizer again.
			Finalize ();
			GC.SuppressFinalize (this);
		}
	}
}

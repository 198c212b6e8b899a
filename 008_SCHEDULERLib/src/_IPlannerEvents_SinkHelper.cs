/*
 * Receives planner events through the _IPlannerEvents interface; each of its four event methods
 * forwards its arguments unchanged to the delegate in the matching public field and does nothing
 * when that field is null.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
namespace SCHEDULERLib
{
	/// <summary>
	/// Sink helper is a helper object used to catch events for SchedulerLIB._IPlannerEvents
	/// </summary>
	[ClassInterfaceAttribute(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IPlannerEvents_SinkHelper : _IPlannerEvents
	{
		public int m_dwCookie;
		public _IPlannerEvents_StatusChangedEventHandler m_StatusChangedDelegate;
		public _IPlannerEvents_PlannerErrorChangedEventHandler m_PlannerErrorChangedDelegate;
		public _IPlannerEvents_PlanChangedEventHandler m_PlanChangedDelegate;
		public _IPlannerEvents_ProcessStatusChangedEventHandler m_ProcessStatusChangedDelegate;
		public void StatusChanged( SC_PlannerStatus a )
		{
			if( m_StatusChangedDelegate != null )
				m_StatusChangedDelegate( a );
		}
		public void PlannerErrorChanged( SC_PlannerError a )
		{
			if( m_PlannerErrorChangedDelegate != null )
				m_PlannerErrorChangedDelegate( a );
		}
		/// <summary>
		/// The two DateTime values and the int reach the delegate in the same a, b, c order as they
		/// arrive.
		/// </summary>
		public void PlanChanged( System.DateTime a,  System.DateTime b,  int c )
		{
			if( m_PlanChangedDelegate != null )
				m_PlanChangedDelegate( a,  b,  c );
		}
		public void ProcessStatusChanged( System.Int16 a,  SC_ProcessStatus b )
		{
			if( m_ProcessStatusChangedDelegate != null )
				m_ProcessStatusChangedDelegate( a,  b );
		}
		/// <summary>
		/// Starts with a zero cookie and no delegates, so every planner event is dropped until a
		/// delegate field is assigned.
		/// </summary>
		internal _IPlannerEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_StatusChangedDelegate = null;
			m_PlannerErrorChangedDelegate = null;
			m_PlanChangedDelegate = null;
			m_ProcessStatusChangedDelegate = null;
		}

	}
}

/*
 * Receives loader events through the _ILoaderEvents interface and hands each one to the delegate
 * stored in the matching public field, passing its arguments on unchanged and in the same order.
 * Every event method checks its field for null first, so an event with no delegate assigned is
 * dropped without error. The constructor sets the cookie to zero and every delegate to null, so a
 * new sink ignores all events until its fields are filled in.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
namespace SCHEDULERLib
{
	/// <summary>
	/// Sink helper is a helper object used to catch events for SchedulerLIB._ILoaderEvents
	/// </summary>
	[ClassInterfaceAttribute(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _ILoaderEvents_SinkHelper : _ILoaderEvents
	{
		/// <summary>
		/// Set to zero by the constructor; nothing else in this class reads or writes it.
		/// </summary>
		public int m_dwCookie;
		public _ILoaderEvents_InstrumentStateChangedEventHandler m_InstrumentStateChangedDelegate;
		public _ILoaderEvents_InstrumentStartupProgressEventHandler m_InstrumentStartupProgressDelegate;
		public _ILoaderEvents_InstrumentsReadyEventHandler m_InstrumentsReadyDelegate;
		public _ILoaderEvents_InstrumentsRegisteredEventHandler m_InstrumentsRegisteredDelegate;
		public _ILoaderEvents_StatusChangedEventHandler m_StatusChangedDelegate;
		public _ILoaderEvents_InitShutdownProgressEventHandler m_InitShutdownProgressDelegate;
		public void InstrumentStateChanged( int a,  int b )
		{
			if( m_InstrumentStateChangedDelegate != null )
				m_InstrumentStateChangedDelegate( a,  b );
		}
		public void InstrumentStartupProgress( string a,  System.Int16 b )
		{
			if( m_InstrumentStartupProgressDelegate != null )
				m_InstrumentStartupProgressDelegate( a,  b );
		}
		public void InstrumentsReady()
		{
			if( m_InstrumentsReadyDelegate != null )
				m_InstrumentsReadyDelegate();
		}
		public void InstrumentsRegistered()
		{
			if( m_InstrumentsRegisteredDelegate != null )
				m_InstrumentsRegisteredDelegate();
		}
		public void StatusChanged( SC_LoaderStatus a )
		{
			if( m_StatusChangedDelegate != null )
				m_StatusChangedDelegate( a );
		}
		public void InitShutdownProgress( System.Int16 a )
		{
			if( m_InitShutdownProgressDelegate != null )
				m_InitShutdownProgressDelegate( a );
		}
		/// <summary>
		/// Internal, so only code in this assembly can create a sink.
		/// </summary>
		internal _ILoaderEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_InstrumentStateChangedDelegate = null;
			m_InstrumentStartupProgressDelegate = null;
			m_InstrumentsReadyDelegate = null;
			m_InstrumentsRegisteredDelegate = null;
			m_StatusChangedDelegate = null;
			m_InitShutdownProgressDelegate = null;
		}
	}
}

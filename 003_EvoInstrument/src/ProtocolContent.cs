/*
 * Holds one protocol entry in public fields: start and end time, the module, macro and object it
 * came from, a message with its ErrorState status, the process name and id, and optional error
 * details with up to two links. The full constructor sets every field, and the short one sets only
 * the origin, process, message and status fields. The two copy constructors take just the origin
 * and process fields from an existing entry; one of them also sets a new message and status.
 * ToString builds display text from the error number and the message.
 */
using System;
using Garlario.ErrorHandling;

namespace EvoInstrument
{
	/// <summary>
	/// Content for the protocol classes
	/// </summary>
	public class ProtocolContent
	{
		/// <summary>
		/// Every constructor sets both times with two separate DateTime.Now reads, so they start
		/// equal or a few ticks apart, and no member of this class changes them later.
		/// </summary>
		public DateTime StartTime;
		public DateTime EndTime;
		public string Module;
		public string Macro;
		public string Object;
		public string Message;
		public ErrorState Status;
		public string ProcessName;
		public int ProcessId;
		public string MacroId;
		public string Reason;
		public string Solution;
		public string Icon;
		public string ErrorNumber;
		public uint HelpId;
		public string LinkLabel1;
		/// <summary>
		/// Link types default to NOLINK (013's LinkType has no CONTENTID), so the two short constructors
		/// and the copy constructors leave them at NOLINK rather than the enum's zero value.
		/// </summary>
		public LinkType LinkType1 = LinkType.NOLINK;
		public string LinkDestination1;
		public string LinkLabel2;
		public LinkType LinkType2 = LinkType.NOLINK;
		public string LinkDestination2;


		public ProtocolContent()
		{
			StartTime = DateTime.Now;
			EndTime = DateTime.Now;
		}

		public ProtocolContent(string pModule, string pMacro, string pObject, string pMessage, 
			                   ErrorState pStatus, string pProcessName, int pProcessId, string pMacroId,
							   string pReason, string pSolution, string pIcon,
							   string pErrorNumber, uint pHelpId,
							   string pLinkLabel1, LinkType pLinkType1, string pLinkDestination1,
							   string pLinkLabel2, LinkType pLinkType2, string pLinkDestination2)
		{
			StartTime = DateTime.Now;
			EndTime = DateTime.Now;
			Module = pModule;
			Macro = pMacro;
			Object = pObject;
			Message = pMessage;
			Status = pStatus;
			ProcessName = pProcessName;
			ProcessId = pProcessId;
			MacroId = pMacroId;
			Reason = pReason;
			Solution = pSolution;
			Icon = pIcon;
			ErrorNumber = pErrorNumber;
			HelpId = pHelpId;
			LinkLabel1 = pLinkLabel1;
			LinkType1 = pLinkType1;
			LinkDestination1 = pLinkDestination1;
			LinkLabel2 = pLinkLabel2;
			LinkType2 = pLinkType2;
			LinkDestination2 = pLinkDestination2;
		}

		/// <summary>
		/// Short form for a plain log entry; the error fields stay null, HelpId stays 0 and the
		/// links keep their NOLINK default.
		/// </summary>
		public ProtocolContent(string pModule, string pMacro, string pObject, string pMessage, 
			ErrorState pStatus, string pProcessName, int pProcessId, string pMacroId)
		{
			StartTime = DateTime.Now;
			EndTime = DateTime.Now;
			Module = pModule;
			Macro = pMacro;
			Object = pObject;
			Message = pMessage;
			Status = pStatus;
			ProcessName = pProcessName;
			ProcessId = pProcessId;
			MacroId = pMacroId;
		}


		/// <summary>
		/// Message, Status, the error texts and HelpId are not copied, so they stay null, zero or
		/// the enum's zero value, and both times are taken fresh.
		/// </summary>
		public ProtocolContent(ProtocolContent a)
		{
			StartTime = DateTime.Now;
			EndTime = DateTime.Now;
			Module = a.Module;
			Macro = a.Macro;
			Object = a.Object;
			ProcessName = a.ProcessName;
			ProcessId = a.ProcessId;
			MacroId = a.MacroId;
		}

		public ProtocolContent(ProtocolContent a, string pMessage, ErrorState pStatus)
		{
			StartTime = DateTime.Now;
			EndTime = DateTime.Now;
			Module = a.Module;
			Macro = a.Macro;
			Object = a.Object;
			ProcessName = a.ProcessName;
			ProcessId = a.ProcessId;
			MacroId = a.MacroId;
			Message = pMessage;
			Status = pStatus;
		}

		/// <summary>
		/// With ErrorNumber "E12" and Message "Timeout" the result is "E12 Timeout"; with no error
		/// number it is Message alone, or an empty string when Message is null.
		/// </summary>
		override public string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			if (!String.IsNullOrEmpty(this.ErrorNumber))
			{
				sb.Append( this.ErrorNumber + " " );
			}
			sb.Append( Message );
			return sb.ToString();
		}
	}
}

/*
 * Dual interface for a DiTi mounted error: captions for continue-pipet-none, retry-same-spot,
 * abort, eject-then-mount-new and help plus a DiTi status. It can be bound through the vtable or
 * late through the DispIds shown.
 */
using System;

namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual),
    System.Runtime.InteropServices.Guid("AA2B096C-B48E-4e5c-BF13-018C7D5DDCDE")]
    public interface IXmlMsgDiTiMountedError
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		/// <summary>
		/// Positional order: the five captions in getter order 3 to 7, then the status, which
		/// matches DispId 8.
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string btnDiTiContPipetNone, string btnRetrySameSpot, string btnAbort,
			string btnEjectThenMountNewDiTi, string btnHelp, string ditiStatus);
		
		[System.Runtime.InteropServices.DispId(3)] 
		string btnDiTiContPipetNoneCaption{ get;}

		[System.Runtime.InteropServices.DispId(4)] 
		string btnRetrySameSpotCaption{ get;}

		[System.Runtime.InteropServices.DispId(5)] 
		string btnAbortCaption{ get;}

		[System.Runtime.InteropServices.DispId(6)] 
		string btnEjectThenMountNewDiTiCaption{ get;}

		[System.Runtime.InteropServices.DispId(7)] 
		string btnHelpCaption{ get;}

		[System.Runtime.InteropServices.DispId(8)] 
		string DiTiStatus{ get;}

		/// <summary>
		/// Write-only raw XML input.
		/// </summary>
		[System.Runtime.InteropServices.DispId(9)] 
		string xmlMsgContent{set;}

	}
}

/*
 * Dual interface for a lost-DiTi error: captions for continue-pipet-none, abort and help plus a
 * DiTi status. Values go in through SetXmlMsgContent or raw XML and come out through read-only
 * getters.
 */
using System;

namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual),
    System.Runtime.InteropServices.Guid("4F1FA84D-4C93-435f-B895-02D3A907B7D4")]
    public interface IXmlMsgDiTiLostError
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		/// <summary>
		/// The caption order here matches the getter DispIds 3 to 5, with the status last as DispId
		/// 6.
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string btnContLostDiTiPipetNone, string btnAbort, string btnHelp, string ditiStatus);

        [System.Runtime.InteropServices.DispId(3)]
        string btnContLostDiTiPipetNoneCaption { get;}
		
		[System.Runtime.InteropServices.DispId(4)] 
		string btnAbortCaption{ get;}

		[System.Runtime.InteropServices.DispId(5)] 
		string btnHelpCaption{ get;}

		[System.Runtime.InteropServices.DispId(6)] 
		string DiTiStatus{ get;}

		[System.Runtime.InteropServices.DispId(7)] 
		string xmlMsgContent{set;}

	}
}

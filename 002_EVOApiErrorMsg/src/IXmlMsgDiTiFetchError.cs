/*
 * Dual interface for a DiTi fetch error: captions for retry, try-next, help and abort plus a DiTi
 * status text. Being dual, it binds both through IDispatch DispIds and through the vtable in
 * declaration order.
 */
using System;

namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual),
    System.Runtime.InteropServices.Guid("EE0983F1-F163-41b4-BEDF-1957FE9FC895")]
    public interface IXmlMsgDiTiFetchError
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		/// <summary>
		/// The status text is the last parameter, although its getter has DispId 7.
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string btnRetry, string btnTryNext, string btnHelp, string btnAbort, string ditiStatus);
		
		[System.Runtime.InteropServices.DispId(3)] 
		string btnRetry{ get;}

		[System.Runtime.InteropServices.DispId(4)] 
		string btnAbort{ get;}

		[System.Runtime.InteropServices.DispId(5)] 
		string btnHelp{ get;}

		[System.Runtime.InteropServices.DispId(6)] 
		string btnTryNext{ get;}

		[System.Runtime.InteropServices.DispId(7)] 
		string DiTiStatus{ get;}

		/// <summary>
		/// Write-only raw XML input; there is no getter for it.
		/// </summary>
		[System.Runtime.InteropServices.DispId(8)] 
		string xmlMsgContent{set;}

	}
}

/*
 * IUnknown-only contract for an LAC error: ignore and abort captions plus an error description.
 * Because it is not IDispatch, COM clients bind through the vtable in declaration order.
 */
namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.GuidAttribute("D4C14B35-DDBB-4ba4-897E-CA12E4507AEF"),
    System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	public interface IXmlMsgLACError
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		/// <summary>
		/// The ignore caption comes before abort here, the reverse of getter DispIds 3 and 4.
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string btnIgnore, string btnAbort, string errorDescription);
		
		[System.Runtime.InteropServices.DispId(3)] 
		string btnAbortCaption{get;}
		
		[System.Runtime.InteropServices.DispId(4)] 
		string btnIgnoreCaption{get;}

		[System.Runtime.InteropServices.DispId(5)] 
		string errorDescription{get;}

		/// <summary>
		/// Write-only raw XML input.
		/// </summary>
		[System.Runtime.InteropServices.DispId(6)] 
		string xmlMsgContent{set;}

	}
}

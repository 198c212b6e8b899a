/*
 * IUnknown-only contract for a PMP pressure error: captions for dispense-back-continue,
 * dispense-back-abort, abort and help plus an error text. Members are called through the vtable in
 * declaration order.
 */
namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.GuidAttribute("9C5D2687-7B1B-4d69-A72A-B6A943165FB7"),
    System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IXmlMsgPMPPressureError
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		/// <summary>
		/// The error text parameter is named PMPPressureErrors, while its getter is
		/// PMPPressureError.
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string btnDispBackContinue, string btnDispBackAbort, string btnAbort, string btnHelp, string	PMPPressureErrors);
		
		[System.Runtime.InteropServices.DispId(3)] 
		string btnDispBackContinueCaption{get;}
		
		[System.Runtime.InteropServices.DispId(4)] 
		string btnDispBackAbortCaption{get;}
		[System.Runtime.InteropServices.DispId(5)] 
		string btnAbortCaption{get;}
		[System.Runtime.InteropServices.DispId(6)] 
		string btnHelpCaption{get;}
		
		[System.Runtime.InteropServices.DispId(7)] 
		string PMPPressureError{get;}

		/// <summary>
		/// Write-only raw XML input.
		/// </summary>
		[System.Runtime.InteropServices.DispId(8)] 
		string xmlMsgContent{set;}

	}
}

/*
 * IDispatch contract for a barcode error message: one prompt plus captions for the retry, enter,
 * help, overwrite and cancel buttons. Content goes in either as separate strings through
 * SetXmlMsgContent or as raw XML through xmlMsgContent, and it comes out only through the
 * read-only getters.
 */
using System;

namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch),
    System.Runtime.InteropServices.Guid("A3361B00-80FB-48ff-A7F8-AA3157D0BBD5")]
    public interface IXmlMsgBarcodeError
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		/// <summary>
		/// The parameter order (prompt first, then the five captions) is the order positional
		/// callers must follow.
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string errPrompt, string btnRetry, string btnEnter, string btnHelp, string btnOverwrite, string btnCancel);

		[System.Runtime.InteropServices.DispId(3)] 
		string errorPrompt{get;}

		[System.Runtime.InteropServices.DispId(4)] 
		string btnRetryCaption{get;}

		[System.Runtime.InteropServices.DispId(5)] 
		string btnEnterCaption{get;}

		[System.Runtime.InteropServices.DispId(6)] 
		string btnHelpCaption{get;}

		[System.Runtime.InteropServices.DispId(7)] 
		string btnOverwriteCaption{get;}

		[System.Runtime.InteropServices.DispId(8)] 
		string btnCancelCaption{get;}

		/// <summary>
		/// Write-only, so the XML cannot be read back through this interface.
		/// </summary>
		[System.Runtime.InteropServices.DispId(9)] 
		string xmlMsgContent{set;}

	}
}

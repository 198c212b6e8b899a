/*
 * IUnknown-only contract for a message box: three generic button captions, a header caption and an
 * error prompt. COM clients call through the vtable, so member order is the binary layout.
 */
namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.GuidAttribute("4E11F278-BEEC-471b-B72B-7FB2896DBB03"),
    System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IXmlMsgMessageBox
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		/// <summary>
		/// The header caption and prompt come after the three button captions, matching getter
		/// DispIds 6 and 7.
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string btnOne, string btnTwo, string btnThree, string hdrCaption, string errorPrompt);
		
		[System.Runtime.InteropServices.DispId(3)] 
		string btnOneCaption{get;}
		
		[System.Runtime.InteropServices.DispId(4)] 
		string btnTwoCaption{get;}
		
		[System.Runtime.InteropServices.DispId(5)] 
		string btnThreeCaption{get;}

		[System.Runtime.InteropServices.DispId(6)] 
		string hdrCaption{get;}
		
		[System.Runtime.InteropServices.DispId(7)] 
		string errorPrompt{get;}

		/// <summary>
		/// Write-only raw XML input.
		/// </summary>
		[System.Runtime.InteropServices.DispId(8)] 
		string xmlMsgContent{set;}

	}
}

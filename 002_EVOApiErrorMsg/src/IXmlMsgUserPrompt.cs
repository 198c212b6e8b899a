/*
 * IUnknown-only contract for a plain user prompt: OK and Cancel captions and a message text, set
 * as strings or raw XML and read through getters.
 */
namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.GuidAttribute("C3BC28D7-C0B0-472c-9128-204F249CC294"),
    System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	public interface IXmlMsgUserPrompt
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string btnOK, string btnCancel, string MessageText);
		
		[System.Runtime.InteropServices.DispId(3)] 
		string btnOKCaption{get;}
		
		[System.Runtime.InteropServices.DispId(4)] 
		string btnCancelCaption{get;}
		
		[System.Runtime.InteropServices.DispId(5)] 
		string MessageText{get;}

		/// <summary>
		/// Write-only raw XML input.
		/// </summary>
		[System.Runtime.InteropServices.DispId(6)] 
		string xmlMsgContent{set;}

	}
}

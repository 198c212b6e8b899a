/*
 * IUnknown-only contract for a prompt that sets a variable: OK and Cancel captions, the query
 * text, a default value and a flag for string input. Members are called through the vtable in
 * declaration order.
 */
namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.GuidAttribute("B606F0C7-D932-4cbc-9B4C-0dd476bb137a"),
    System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IXmlMsgSetVariablePrompt
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		/// <summary>
		/// Parameter order differs from the getters: the query and default come before IsString
		/// here, but after it in DispIds 5 to 7.
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string btnOK, string btnCancel, string QueryText, string DefaultValue, bool IsString);
		
		[System.Runtime.InteropServices.DispId(3)] 
		string btnOKCaption{get;}
		
		[System.Runtime.InteropServices.DispId(4)] 
		string btnCancelCaption{get;}
		
		[System.Runtime.InteropServices.DispId(5)] 
		bool IsString{get;}
		
		[System.Runtime.InteropServices.DispId(6)] 
		string QueryText{get;}
		
		[System.Runtime.InteropServices.DispId(7)] 
		string DefaultValue{get;}

		/// <summary>
		/// Write-only raw XML input.
		/// </summary>
		[System.Runtime.InteropServices.DispId(8)] 
		string xmlMsgContent{set;}

	}
}

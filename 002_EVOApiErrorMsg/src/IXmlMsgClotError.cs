/*
 * IDispatch contract for a clot error message: a tip status plus captions for dispense-retry,
 * dispense-pipet-none, go-with-clot, continue-ignore and help buttons. Strings go in through
 * SetXmlMsgContent or xmlMsgContent and come out through read-only getters.
 */
using System;

namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch),
    System.Runtime.InteropServices.Guid("EC8E1706-CBB8-405f-8CA2-40CA82022D64")]
    public interface IXmlMsgClotError
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		/// <summary>
		/// tipStatus comes first here, but among the getters it has DispId 7, so positional
		/// arguments do not follow DispId order.
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string tipStatus, string btnDispenseRetry, string btnDispensePipetNone, 
			string btnGoWithClot, string btnContinueIgnore, string btnHelp);
		
		[System.Runtime.InteropServices.DispId(3)] 
		string btnDispRetryCaption{get;}
		
		[System.Runtime.InteropServices.DispId(4)] 
		string btnDispPipetNoneCaption{get;}
		
		[System.Runtime.InteropServices.DispId(5)] 
		string btnGoWithClotCaption{get;}

		/// <summary>
		/// Unlike the three getters above, this one and btnHelp have no Caption suffix.
		/// </summary>
		[System.Runtime.InteropServices.DispId(6)] 
		string btnContIgnore{get;}
		
		[System.Runtime.InteropServices.DispId(7)] 
		string tipStatus{get;}

		[System.Runtime.InteropServices.DispId(8)] 
		string btnHelp{get;}

		[System.Runtime.InteropServices.DispId(9)] 
		string xmlMsgContent{set;}

	}
}

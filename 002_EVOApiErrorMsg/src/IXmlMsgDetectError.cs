/*
 * IDispatch contract for a liquid detection error: a liquid status plus button captions for retry,
 * move to Z max, pipet nothing, aspirate air, abort, help and, in the later overload, Z travel.
 * There are two SetXmlMsgContent overloads with their own DispIds, and late-bound callers choose
 * between them by number.
 */
using System;

namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch),
    System.Runtime.InteropServices.Guid("CAC0DEDE-11E6-4ba3-8571-74CF2CB1DA15")]
    public interface IXmlMsgDetectError
	{
		[System.Runtime.InteropServices.DispId(1)] 
		void ParsingXmlContent();

		/// <summary>
		/// The seven-string form has no Z travel caption, so btnMoveZTravel has nothing to return
		/// from this call.
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)] 
		void SetXmlMsgContent(string liquidStatus, string btnRetry, string btnMoveZMax, string btnPipetNothing, 
			string btnAspAir, string btnAbort, string btnHelp);
		
		[System.Runtime.InteropServices.DispId(3)] 
		string btnRetry{get;}
		
		[System.Runtime.InteropServices.DispId(4)] 
		string btnMoveZMax{get;}
		
		[System.Runtime.InteropServices.DispId(5)] 
		string btnPipetNothing{get;}

		[System.Runtime.InteropServices.DispId(6)] 
		string btnAspAir{get;}
		
		[System.Runtime.InteropServices.DispId(7)] 
		string btnAbort{get;}

		[System.Runtime.InteropServices.DispId(8)] 
		string btnHelp{get;}

		[System.Runtime.InteropServices.DispId(9)] 
		string liquidStatus{get;}

		[System.Runtime.InteropServices.DispId(10)] 
		string xmlMsgContent{set;}

        /// <summary>
        /// btnMoveZTravel and the longer overload come after xmlMsgContent as DispIds 11 and 12, so
        /// the earlier numbers stay as they are.
        /// </summary>
        [System.Runtime.InteropServices.DispId(11)]
        string btnMoveZTravel { get; }

        /// <summary>
        /// The eight-string form puts btnZTravel between btnAbort and btnHelp, so a positional
        /// caller that drops it shifts the help caption into that slot.
        /// </summary>
        [System.Runtime.InteropServices.DispId(12)]
        void SetXmlMsgContent(string liquidStatus, string btnRetry, string btnMoveZMax, string btnPipetNothing, 
            string btnAspAir, string btnAbort, string btnZTravel, string btnHelp);
	}
}

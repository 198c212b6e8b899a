/*
 * IDispatch view of the common message header: computer name, device, timestamp as text, and
 * message GUID. Device is the only one that can be written.
 */
using System;

namespace EVOApiErrorMsg
{
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch),
    System.Runtime.InteropServices.Guid("BDDF240F-21F0-4549-9C84-C79D2F3905F8")]
    public interface IXmlMsgBase
	{
		[System.Runtime.InteropServices.DispId(1)] 
		string Computername{get;}

		[System.Runtime.InteropServices.DispId(2)] 
		string Device{get;set;}

		[System.Runtime.InteropServices.DispId(3)] 
		string TimeStampAsString{get;}

		[System.Runtime.InteropServices.DispId(4)] 
		string MsgGUID{ get;}
	}
}

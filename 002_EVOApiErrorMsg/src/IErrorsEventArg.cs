/*
 * IDispatch interface that gives COM clients one error message string they can read and write.
 */
using System;
using System.Runtime.InteropServices;

namespace EVOApiErrorMsg
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("108B410B-F367-4902-AF5B-1DA79F02FB21")]
    public interface IErrorsEventArg
	{
		string errorMessage{get;set;}
	}
}

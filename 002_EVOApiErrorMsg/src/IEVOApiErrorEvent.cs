/*
 * IDispatch callback interface through which a COM client receives an error event as an
 * ErrorsEventArgs.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EVOApiErrorMsg
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("6FC20D1C-F9CE-4c89-8EA2-B8F216F59037")]
    public interface IEVOApiErrorEvent
	{
		void OnErrorsEvent(ErrorsEventArgs e);
	}
}

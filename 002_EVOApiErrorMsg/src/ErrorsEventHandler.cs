/*
 * Handler signature for the IMcsSvr OnErrorsEvent event; it takes one ErrorsEventArgs.
 */
namespace EVOApiErrorMsg
{
	public delegate void ErrorsEventHandler(ErrorsEventArgs e);
}

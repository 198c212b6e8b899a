using System;
using System.Windows.Forms;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// Wraps a native window handle so it can be passed as the owner of a form.
    /// </summary>
    public class WindowHandleContainer : IWin32Window
    {
        private readonly IntPtr _handle;

        public WindowHandleContainer(IntPtr handle)
        {
            _handle = handle;
        }

        public IntPtr Handle
        {
            get { return _handle; }
        }
    }
}

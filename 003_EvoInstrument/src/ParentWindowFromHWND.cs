using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EvoInstrument
{
    /// <summary>
    /// etabliert einen belibigen Wert, der übergeben wurde, als Handle.
    /// </summary>
    public class ParentWindowFromHWND: IWin32Window
    {
        private IntPtr _handle;
        [DllImport("user32", EntryPoint="FindWindow")]
        static extern int FindWindow(string className, string windowName); 
        /// <summary>
        /// A numeric string is taken as the window handle itself; any other text is looked up first
        /// as a window class name, then as a window title.
        /// </summary>
        public ParentWindowFromHWND(string handle)
        {
            _handle = new IntPtr(0);
            int _hdl = 0;
            try
            {
                _hdl = Convert.ToInt32(handle);
            }
            catch (FormatException)
            {
                // versuche, das Fenster über den Namen zu finden
                _hdl = FindWindow(handle, null);
                if ( _hdl == 0 )
                {
                    // nicht gefunden, dann prüfe es als Titel
                    _hdl = FindWindow(null, handle);
                }
            }
            // If neither lookup finds a window, the handle stays zero.
            _handle = new IntPtr(_hdl);
        }

        public IntPtr Handle
        {
            get { return _handle; }
        }

    } // end of ParentWindowFromHWND
}

using System.Windows.Forms;

namespace Garlario.Utilities.Gui.Controls
{
    /// <summary>
    /// combobox subclass to fix a bug related to user initiated selectedIndex changed events
    /// </summary>
    public sealed class NoKeyUpCombo : ComboBox
    {
        private const int WM_KEYUP = 0x0101;

        /// <summary>
        /// Every WM_KEYUP is dropped before the base combo box sees it. Key-down and character
        /// messages still reach it.
        /// </summary>
        protected override void WndProc( ref Message message )
        {
            if ( message.Msg == WM_KEYUP )
            {
                return;
            }
            
            base.WndProc( ref message );
        }
    }
}

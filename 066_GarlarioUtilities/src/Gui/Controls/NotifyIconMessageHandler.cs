/*
 * Creates a hidden window that receives messages from the taskbar for a NotifyIcon and turns them
 * into calls on that icon. The constructor places a small tool window at 5000,5000, keeps it out
 * of the taskbar and shows it so it gets a window handle. WndProc treats messages numbered WM_USER
 * + 1024 as tray callbacks, reads the mouse or balloon notification code from lParam, and calls
 * the matching On* method on the owning icon. When the registered "TaskbarCreated" message
 * arrives, the icon is flagged and updated so it can be added again. Dispose posts WM_CLOSE and
 * destroys the handle.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Garlario.Utilities.Gui.Controls
{
    /// <summary>
    /// This class creates a window that can receive messages from the taskbar
    /// </summary>
    internal class NotifyIconMessageHandler : System.Windows.Forms.Form, IDisposable
    {
        /// <summary>
        /// Registered once per process and shared by all instances; RegisterWindowMessage returns 0
        /// when it fails.
        /// </summary>
        private static uint WM_TASKBARCREATED = Win32.RegisterWindowMessage("TaskbarCreated");
        NotifyIcon notifyIcon;

        /// <summary>
        /// Creates a window that can receive messages from the taskbar
        /// </summary>
        /// <param name="notifyIcon">notify icon which owns this class</param>
        internal NotifyIconMessageHandler(NotifyIcon notifyIcon)
        {
            //First Create an invisible window
            if (WM_TASKBARCREATED == 0)
            {
                // Tries the registration again, so a failed first attempt does not leave the
                // taskbar-restart case unhandled for good.
                WM_TASKBARCREATED = Win32.RegisterWindowMessage("TaskbarCreated");
            }
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Size = new System.Drawing.Size(25, 25);
            this.ShowInTaskbar = false;
            // The window stays visible but off-screen, because showing it is what creates the
            // handle that messages are sent to.
            this.Location = new System.Drawing.Point(5000, 5000);
            this.Visible = true;
            this.notifyIcon = notifyIcon;
            this.Show();
        }

        /// <summary>
        /// Hides Form.Dispose with new, so this version runs only when it is called through a
        /// NotifyIconMessageHandler reference.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected new void Dispose(bool disposing)
        {
            // The IsDisposed check keeps a second call from posting to or destroying a handle that
            // is already gone.
            if(!this.IsDisposed)
            {
                if (disposing)
                {
                    Win32.PostMessage(this.Handle, Win32.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    this.DestroyHandle();
                }
            }
        }
        /// <summary>
        /// Dispose(false) does no cleanup here, since only the disposing branch touches the window.
        /// </summary>
        ~NotifyIconMessageHandler()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {

            switch (m.Msg)
            {
                // For tray callbacks, lParam holds the notification, for example WM_LBUTTONUP or
                // NIN_BALLOONSHOW, not a packed coordinate.
                case Win32.WM_USER + 1024:
                    switch ((int)m.LParam)
                    {
                        case Win32.WM_MOUSEMOVE:
                            // The position comes from Control.MousePosition when the message is
                            // handled, in screen coordinates, because the callback itself carries
                            // none.
                            notifyIcon.OnMouseMove(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 2, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            break;


                        case Win32.WM_LBUTTONUP:
                            // OnMouseUp runs before OnClick, so handlers see the button release
                            // first, the same order as for the middle and right buttons.
                            notifyIcon.OnMouseUp(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            notifyIcon.OnClick(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            break;
                            
                        case Win32.WM_MBUTTONUP:
                            notifyIcon.OnMouseUp(new MouseEventArgs(System.Windows.Forms.MouseButtons.Middle, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            notifyIcon.OnClick(new MouseEventArgs(System.Windows.Forms.MouseButtons.Middle, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            break;
                            
                        case Win32.WM_RBUTTONUP:
                            notifyIcon.OnMouseUp(new MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            notifyIcon.OnClick(new MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            break;
                            
                        case Win32.WM_LBUTTONDOWN:
                            notifyIcon.OnMouseDown(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            break;
                            
                        case Win32.WM_MBUTTONDOWN:
                            notifyIcon.OnMouseDown(new MouseEventArgs(System.Windows.Forms.MouseButtons.Middle, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            break;
                            
                        case Win32.WM_RBUTTONDOWN:
                            notifyIcon.OnMouseDown(new MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            break;
                        // Double-click arguments report a click count of 2.
                        case Win32.WM_LBUTTONDBLCLK:
                            notifyIcon.OnDoubleClick(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 2, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            break;

                        case Win32.WM_MBUTTONDBLCLK:
                            notifyIcon.OnDoubleClick(new MouseEventArgs(System.Windows.Forms.MouseButtons.Middle, 2, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            break;
                        case Win32.WM_RBUTTONDBLCLK:
                            notifyIcon.OnDoubleClick(new MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 2, Control.MousePosition.X, Control.MousePosition.Y, 0));
                            break;

                        // Balloon notifications carry no mouse data, so they raise plain
                        // EventArgs.
                        case Win32.NIN_BALLOONSHOW:
                            notifyIcon.OnBalloonShow(new EventArgs());
                            break;
                        case Win32.NIN_BALLOONTIMEOUT:
                            notifyIcon.OnBalloonTimeout(new EventArgs());
                            break;
                        case Win32.NIN_BALLOONUSERCLICK:
                            notifyIcon.OnBalloonClick(new EventArgs());
                            break;
                    }

                    // Tray callbacks end here and are not passed to base.WndProc.
                    break;
                default:
                    //Taskbar recreated
                    if ((uint)m.Msg == WM_TASKBARCREATED)
                    {
                        // The registered message means the taskbar was rebuilt, so the icon is
                        // marked and redrawn through UpdateIcon to show again.
                        notifyIcon.TaskbarCreated = true;
                        notifyIcon.UpdateIcon();
                    }
                    // Every message other than the tray callback, including TaskbarCreated, still
                    // goes through normal form processing.
                    base.WndProc(ref m);
                    break;
            }
        }
    }
}

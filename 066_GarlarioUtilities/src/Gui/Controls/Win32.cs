/*
 * Collects platform-invoke declarations for user32, shell32 and kernel32, two helpers that split a
 * packed message parameter into 16-bit halves, and tables of Windows message, window-style, menu
 * and notify-icon constants. The nested WM, WS, MF, NIM, NIN and NIF types group the raw numbers
 * by purpose. NOTIFYICONDATA goes by reference to Shell_NotifyIcon together with an NIM operation
 * code and NIF flags, so its layout must match the native structure. Nothing here keeps static
 * state between calls.
 */
namespace Garlario.Utilities.Gui.Controls
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;


	/// <summary>
	/// Holds only static methods, imports, constants and nested types; the private constructor
	/// prevents instances.
	/// </summary>
	internal class Win32
	{
		private Win32()
		{
		}


		/// <summary>
		/// Returns the pointer position in screen coordinates as filled in by GetCursorPos;
		/// System.Drawing.Point has the same two-int layout as the native POINT, so it marshals
		/// directly, and the Boolean result of the call is discarded.
		/// </summary>
		internal static Point GetCursorPosition()
		{
			GetCursorPos(out Point point);
			return point;
		}


		[DllImport("user32")]
		static extern bool GetCursorPos(out Point lpPoint);


		/// <summary>
		/// Keeps bits 16..31 of the low 32 bits, e.g. 0x00051234 gives 0x0005; the mask removes
		/// sign extension, so 0xFFFF0001 (an int of -65535) shifts to -1 and masks to 65535.
		/// </summary>
		public static int HiWord(IntPtr value)
		{
			return ((int)(long)value >>16) & 0xFFFF;
		}


		/// <summary>
		/// Keeps bits 0..15, e.g. 0x00051234 gives 0x1234; on 64-bit handles the (int) cast first
		/// drops everything above bit 31.
		/// </summary>
		public static int LoWord(IntPtr value)
		{
			return (int)(long)value & 0xFFFF;
		}


		/// <summary>
		/// Delivers the message and waits until the target window has processed it; HandleRef keeps
		/// the owning managed object alive for the whole call.
		/// </summary>
		[DllImport("user32")]
		public static extern bool SendMessage(System.Runtime.InteropServices.HandleRef handle, uint msg, IntPtr wParam, IntPtr lParam);


		/// <summary>
		/// Queues the message and returns without waiting, so anything wParam or lParam points to
		/// must stay valid after the call; unlike SendMessage it takes a raw handle.
		/// </summary>
		[DllImport("user32")]
		public static extern bool PostMessage(IntPtr handle, int msg, IntPtr wParam, IntPtr lParam);


		/// <summary>
		/// Returns a message number in 0xC000..0xFFFF that every process registering the same
		/// string also receives; with CharSet.Auto the Unicode entry point is used on Unicode
		/// systems.
		/// </summary>
		[DllImport("user32", CharSet=CharSet.Auto)]
		public static extern uint RegisterWindowMessage(string message);


		/// <summary>
		/// Asks the system to bring the window to the foreground; the system may refuse, which
		/// shows in the Boolean result.
		/// </summary>
		[DllImport("user32")]
		public static extern bool SetForegroundWindow(System.Runtime.InteropServices.HandleRef handle);


		/// <summary>
		/// Adds, modifies or deletes a taskbar notification icon according to message, one of the
		/// NIM codes; data is passed by reference for input only, and its Flags field tells which
		/// members are read.
		/// </summary>
		[DllImport("shell32", CharSet=CharSet.Auto)]
		public static extern bool Shell_NotifyIcon(int message, [In]ref NOTIFYICONDATA data);


		/// <summary>
		/// Imports the kernel32 call that returns the calling thread's last error code.
		/// </summary>
		[DllImport("kernel32")]
		public static extern IntPtr GetLastError();


		/// <summary>
		/// Window message numbers kept as uint, matching the msg parameter of SendMessage.
		/// </summary>
		public class WM
		{
			internal const uint NULL = 0x0000;
			internal const uint CREATE = 0x0001;
			internal const uint DESTROY = 0x0002;
			internal const uint MOVE = 0x0003;
			internal const uint SIZE = 0x0005;
			internal const uint ACTIVATE = 0x0006;
			internal const uint SETFOCUS = 0x0007;
			internal const uint KILLFOCUS = 0x0008;
			internal const uint ENABLE = 0x000A;
			internal const uint SETREDRAW = 0x000B;
			internal const uint SETTEXT = 0x000C;
			internal const uint GETTEXT = 0x000D;
			internal const uint GETTEXTLENGTH = 0x000E;
			internal const uint PAINT = 0x000F;
			internal const uint CLOSE = 0x0010;
			internal const uint QUERYENDSESSION = 0x0011;
			internal const uint QUIT = 0x0012;
			internal const uint QUERYOPEN = 0x0013;
			internal const uint ERASEBKGND = 0x0014;
			internal const uint SYSCOLORCHANGE = 0x0015;
			internal const uint ENDSESSION = 0x0016;
			internal const uint SHOWWINDOW = 0x0018;
			internal const uint CTLCOLOR = 0x0019;
			internal const uint WININICHANGE = 0x001A;
			/// <summary>
			/// Same number as WININICHANGE, so both names stand for one message and a switch can
			/// use only one of them.
			/// </summary>
			internal const uint SETTINGCHANGE = 0x001A;
			internal const uint DEVMODECHANGE = 0x001B;
			internal const uint ACTIVATEAPP = 0x001C;
			internal const uint FONTCHANGE = 0x001D;
			internal const uint TIMECHANGE = 0x001E;
			internal const uint CANCELMODE = 0x001F;
			internal const uint SETCURSOR = 0x0020;
			internal const uint MOUSEACTIVATE = 0x0021;
			internal const uint CHILDACTIVATE = 0x0022;
			internal const uint QUEUESYNC = 0x0023;
			internal const uint GETMINMAXINFO = 0x0024;
			internal const uint PAINTICON = 0x0026;
			internal const uint ICONERASEBKGND = 0x0027;
			internal const uint NEXTDLGCTL = 0x0028;
			internal const uint SPOOLERSTATUS = 0x002A;
			internal const uint DRAWITEM = 0x002B;
			internal const uint MEASUREITEM = 0x002C;
			internal const uint DELETEITEM = 0x002D;
			internal const uint VKEYTOITEM = 0x002E;
			internal const uint CHARTOITEM = 0x002F;
			internal const uint SETFONT = 0x0030;
			internal const uint GETFONT = 0x0031;
			internal const uint SETHOTKEY = 0x0032;
			internal const uint GETHOTKEY = 0x0033;
			internal const uint QUERYDRAGICON = 0x0037;
			internal const uint COMPAREITEM = 0x0039;
			internal const uint GETOBJECT = 0x003D;
			internal const uint COMPACTING = 0x0041;
			internal const uint COMMNOTIFY = 0x0044;
			internal const uint WINDOWPOSCHANGING = 0x0046;
			internal const uint WINDOWPOSCHANGED = 0x0047;
			internal const uint POWER = 0x0048;
			internal const uint COPYDATA = 0x004A;
			internal const uint CANCELJOURNAL = 0x004B;
			internal const uint NOTIFY = 0x004E;
			internal const uint INPUTLANGCHANGEREQUEST = 0x0050;
			internal const uint INPUTLANGCHANGE = 0x0051;
			internal const uint TCARD = 0x0052;
			internal const uint HELP = 0x0053;
			internal const uint USERCHANGED = 0x0054;
			internal const uint NOTIFYFORMAT = 0x0055;
			internal const uint CONTEXTMENU = 0x007B;
			internal const uint STYLECHANGING = 0x007C;
			internal const uint STYLECHANGED = 0x007D;
			internal const uint DISPLAYCHANGE = 0x007E;
			internal const uint GETICON = 0x007F;
			internal const uint SETICON = 0x0080;
			internal const uint NCCREATE = 0x0081;
			internal const uint NCDESTROY = 0x0082;
			internal const uint NCCALCSIZE = 0x0083;
			internal const uint NCHITTEST = 0x0084;
			internal const uint NCPAINT = 0x0085;
			internal const uint NCACTIVATE = 0x0086;
			internal const uint GETDLGCODE = 0x0087;
			internal const uint SYNCPAINT = 0x0088;
			internal const uint NCMOUSEMOVE = 0x00A0;
			internal const uint NCLBUTTONDOWN = 0x00A1;
			internal const uint NCLBUTTONUP = 0x00A2;
			internal const uint NCLBUTTONDBLCLK = 0x00A3;
			internal const uint NCRBUTTONDOWN = 0x00A4;
			internal const uint NCRBUTTONUP = 0x00A5;
			internal const uint NCRBUTTONDBLCLK = 0x00A6;
			internal const uint NCMBUTTONDOWN = 0x00A7;
			internal const uint NCMBUTTONUP = 0x00A8;
			internal const uint NCMBUTTONDBLCLK = 0x00A9;
			internal const uint KEYDOWN = 0x0100;
			internal const uint KEYUP = 0x0101;
			internal const uint CHAR = 0x0102;
			internal const uint DEADCHAR = 0x0103;
			internal const uint SYSKEYDOWN = 0x0104;
			internal const uint SYSKEYUP = 0x0105;
			internal const uint SYSCHAR = 0x0106;
			internal const uint SYSDEADCHAR = 0x0107;
			/// <summary>
			/// End of the keyboard message range that starts at KEYDOWN, 0x0100..0x0108.
			/// </summary>
			internal const uint KEYLAST = 0x0108;
			internal const uint IME_STARTCOMPOSITION = 0x010D;
			internal const uint IME_ENDCOMPOSITION = 0x010E;
			internal const uint IME_COMPOSITION = 0x010F;
			/// <summary>
			/// IME_KEYLAST shares 0x010F with IME_COMPOSITION.
			/// </summary>
			internal const uint IME_KEYLAST = 0x010F;
			internal const uint INITDIALOG = 0x0110;
			internal const uint COMMAND = 0x0111;
			internal const uint SYSCOMMAND = 0x0112;
			internal const uint TIMER = 0x0113;
			internal const uint HSCROLL = 0x0114;
			internal const uint VSCROLL = 0x0115;
			internal const uint INITMENU = 0x0116;
			internal const uint INITMENUPOPUP = 0x0117;
			internal const uint MENUSELECT = 0x011F;
			internal const uint MENUCHAR = 0x0120;
			internal const uint ENTERIDLE = 0x0121;
			internal const uint MENURBUTTONUP = 0x0122;
			internal const uint MENUDRAG = 0x0123;
			internal const uint MENUGETOBJECT = 0x0124;
			internal const uint UNINITMENUPOPUP = 0x0125;
			internal const uint MENUCOMMAND = 0x0126;
			internal const uint CTLCOLORMSGBOX = 0x0132;
			internal const uint CTLCOLOREDIT = 0x0133;
			internal const uint CTLCOLORLISTBOX = 0x0134;
			internal const uint CTLCOLORBTN = 0x0135;
			internal const uint CTLCOLORDLG = 0x0136;
			internal const uint CTLCOLORSCROLLBAR = 0x0137;
			internal const uint CTLCOLORSTATIC = 0x0138;
			internal const uint MOUSEMOVE = 0x0200;
			internal const uint LBUTTONDOWN = 0x0201;
			internal const uint LBUTTONUP = 0x0202;
			internal const uint LBUTTONDBLCLK = 0x0203;
			internal const uint RBUTTONDOWN = 0x0204;
			internal const uint RBUTTONUP = 0x0205;
			internal const uint RBUTTONDBLCLK = 0x0206;
			internal const uint MBUTTONDOWN = 0x0207;
			internal const uint MBUTTONUP = 0x0208;
			internal const uint MBUTTONDBLCLK = 0x0209;
			internal const uint MOUSEWHEEL = 0x020A;
			internal const uint PARENTNOTIFY = 0x0210;
			internal const uint ENTERMENULOOP = 0x0211;
			internal const uint EXITMENULOOP = 0x0212;
			internal const uint NEXTMENU = 0x0213;
			internal const uint SIZING = 0x0214;
			internal const uint CAPTURECHANGED = 0x0215;
			internal const uint MOVING = 0x0216;
			internal const uint DEVICECHANGE = 0x0219;
			internal const uint MDICREATE = 0x0220;
			internal const uint MDIDESTROY = 0x0221;
			internal const uint MDIACTIVATE = 0x0222;
			internal const uint MDIRESTORE = 0x0223;
			internal const uint MDINEXT = 0x0224;
			internal const uint MDIMAXIMIZE = 0x0225;
			internal const uint MDITILE = 0x0226;
			internal const uint MDICASCADE = 0x0227;
			internal const uint MDIICONARRANGE = 0x0228;
			internal const uint MDIGETACTIVE = 0x0229;
			internal const uint MDISETMENU = 0x0230;
			internal const uint ENTERSIZEMOVE = 0x0231;
			internal const uint EXITSIZEMOVE = 0x0232;
			internal const uint DROPFILES = 0x0233;
			internal const uint MDIREFRESHMENU = 0x0234;
			internal const uint IME_SETCONTEXT = 0x0281;
			internal const uint IME_NOTIFY = 0x0282;
			internal const uint IME_CONTROL = 0x0283;
			internal const uint IME_COMPOSITIONFULL = 0x0284;
			internal const uint IME_SELECT = 0x0285;
			internal const uint IME_CHAR = 0x0286;
			internal const uint IME_REQUEST = 0x0288;
			internal const uint IME_KEYDOWN = 0x0290;
			internal const uint IME_KEYUP = 0x0291;
			internal const uint MOUSEHOVER = 0x02A1;
			internal const uint MOUSELEAVE = 0x02A3;
			internal const uint CUT = 0x0300;
			internal const uint COPY = 0x0301;
			internal const uint PASTE = 0x0302;
			internal const uint CLEAR = 0x0303;
			internal const uint UNDO = 0x0304;
			internal const uint RENDERFORMAT = 0x0305;
			internal const uint RENDERALLFORMATS = 0x0306;
			internal const uint DESTROYCLIPBOARD = 0x0307;
			internal const uint DRAWCLIPBOARD = 0x0308;
			internal const uint PAINTCLIPBOARD = 0x0309;
			internal const uint VSCROLLCLIPBOARD = 0x030A;
			internal const uint SIZECLIPBOARD = 0x030B;
			internal const uint ASKCBFORMATNAME = 0x030C;
			internal const uint CHANGECBCHAIN = 0x030D;
			internal const uint HSCROLLCLIPBOARD = 0x030E;
			internal const uint QUERYNEWPALETTE = 0x030F;
			internal const uint PALETTEISCHANGING = 0x0310;
			internal const uint PALETTECHANGED = 0x0311;
			internal const uint HOTKEY = 0x0312;
			internal const uint PRINT = 0x0317;
			internal const uint PRINTCLIENT = 0x0318;
			internal const uint HANDHELDFIRST = 0x0358;
			internal const uint HANDHELDLAST = 0x035F;
			internal const uint AFXFIRST = 0x0360;
			internal const uint AFXLAST = 0x037F;
			internal const uint PENWINFIRST = 0x0380;
			internal const uint PENWINLAST = 0x038F;
			/// <summary>
			/// Application-defined messages start at APP, and messages private to a window class
			/// start at USER; neither range collides with the system messages listed above.
			/// </summary>
			internal const uint APP = 0x8000;
			internal const uint USER = 0x0400;
			/// <summary>
			/// Offset that WinForms adds to a message number when it reflects a notification back
			/// to the child control that caused it, e.g. REFLECT + COMMAND = 0x2111.
			/// </summary>
			internal const uint REFLECT = 0x2000;
			internal const uint NOTIFYICONCALLBACK = 0x800;


			/// <summary>
			/// WM only carries constants and cannot be instantiated.
			/// </summary>
			private WM()
			{
			}
		}


		/// <summary>
		/// Window style bits, combined with bitwise OR; MINIMIZEBOX and MAXIMIZEBOX reuse the GROUP
		/// and TABSTOP bits, which the system reads one way for top-level windows and the other way
		/// for dialog controls.
		/// </summary>
		internal class WS
		{
			internal const uint OVERLAPPED = 0x00000000;
			/// <summary>
			/// POPUP sets the top bit, which is why these constants are uint: as an int the value
			/// would be negative.
			/// </summary>
			internal const uint POPUP = 0x80000000;
			internal const uint CHILD = 0x40000000;
			internal const uint MINIMIZE = 0x20000000;
			internal const uint VISIBLE = 0x10000000;
			internal const uint DISABLED = 0x08000000;
			internal const uint CLIPSIBLINGS = 0x04000000;
			internal const uint CLIPCHILDREN = 0x02000000;
			internal const uint MAXIMIZE = 0x01000000;
			/// <summary>
			/// CAPTION is BORDER | DLGFRAME: 0x00800000 | 0x00400000 = 0x00C00000.
			/// </summary>
			internal const uint CAPTION = 0x00C00000;
			internal const uint BORDER = 0x00800000;
			internal const uint DLGFRAME = 0x00400000;
			internal const uint VSCROLL = 0x00200000;
			internal const uint HSCROLL = 0x00100000;
			internal const uint SYSMENU = 0x00080000;
			internal const uint THICKFRAME = 0x00040000;
			internal const uint GROUP = 0x00020000;
			internal const uint TABSTOP = 0x00010000;
			internal const uint MINIMIZEBOX = 0x00020000;
			internal const uint MAXIMIZEBOX = 0x00010000;
			/// <summary>
			/// Evaluates to 0x00CF0000: 0x00C00000 | 0x00080000 | 0x00040000 | 0x00020000 |
			/// 0x00010000, with OVERLAPPED adding nothing.
			/// </summary>
			internal const uint OVERLAPPEDWINDOW = OVERLAPPED | CAPTION | SYSMENU | THICKFRAME |
				MINIMIZEBOX | MAXIMIZEBOX;
		}


		// Flat names used by NotifyIcon and NotifyIconMessageHandler.
		internal const int WM_CLOSE = (int)WM.CLOSE;
		/// <summary>
		/// The uint-to-int casts compile as constants only because every value fits in an int; a
		/// value with the top bit set, such as WS.POPUP, would need an unchecked cast.
		/// </summary>
		internal const int WM_USER = (int)WM.USER;
		internal const int WM_MOUSEMOVE = (int)WM.MOUSEMOVE;
		internal const int WM_LBUTTONDOWN = (int)WM.LBUTTONDOWN;
		internal const int WM_LBUTTONUP = (int)WM.LBUTTONUP;
		internal const int WM_LBUTTONDBLCLK = (int)WM.LBUTTONDBLCLK;
		internal const int WM_RBUTTONDOWN = (int)WM.RBUTTONDOWN;
		internal const int WM_RBUTTONUP = (int)WM.RBUTTONUP;
		internal const int WM_RBUTTONDBLCLK = (int)WM.RBUTTONDBLCLK;
		internal const int WM_MBUTTONDOWN = (int)WM.MBUTTONDOWN;
		internal const int WM_MBUTTONUP = (int)WM.MBUTTONUP;
		internal const int WM_MBUTTONDBLCLK = (int)WM.MBUTTONDBLCLK;
		/// <summary>
		/// The NIM and NIN values are already int, so these need no cast.
		/// </summary>
		internal const int NIM_ADD = NIM.ADD;
		internal const int NIM_MODIFY = NIM.MODIFY;
		internal const int NIM_DELETE = NIM.DELETE;
		internal const int NIF_MESSAGE = (int)NIF.MESSAGE;
		internal const int NIF_ICON = (int)NIF.ICON;
		internal const int NIF_TIP = (int)NIF.TIP;
		internal const int NIF_INFO = (int)NIF.INFO;
		internal const int NIN_BALLOONSHOW = NIN.BALLOONSHOW;
		internal const int NIN_BALLOONTIMEOUT = NIN.BALLOONTIMEOUT;
		internal const int NIN_BALLOONUSERCLICK = NIN.BALLOONUSERCLICK;


		/// <summary>
		/// Operation codes passed as the first argument of Shell_NotifyIcon.
		/// </summary>
		internal class NIM
		{
			internal const int ADD = 0x00;
			internal const int MODIFY = 0x01;
			internal const int DELETE = 0x02;
		}


		/// <summary>
		/// Menu item flag bits; the entries marked optional are zero and only name the default
		/// state of their group, so OR-ing them in changes nothing.
		/// </summary>
		internal class MF
		{
			internal const uint MF_INSERT = 0x00000000;    // optional
			internal const uint MF_CHANGE = 0x00000080;    // optional
			internal const uint APPEND =    0x00000100;
			/// <summary>
			/// DELETE shares 0x0200 with USECHECKBITMAPS, APPEND shares 0x0100 with OWNERDRAW, and
			/// REMOVE shares 0x1000 with DEFAULT, so a combined value cannot be split back into
			/// these names.
			/// </summary>
			internal const uint DELETE =    0x00000200;
			internal const uint REMOVE =    0x00001000;
			internal const uint BYCOMMAND = 0x00000000;    // optional
			internal const uint BYPOSITION =0x00000400;    // optional
			internal const uint SEPARATOR = 0x00000800;

            internal const uint ENABLED = 0x00000000;    // optional
            internal const uint GRAYED =  0x00000001;
            internal const uint DISABLED =0x00000002;
            internal const uint UNCHECKED =0x00000000;   // optional
            internal const uint CHECKED = 0x00000008;
            internal const uint USECHECKBITMAPS=0x00000200;

            internal const uint STRING =  0x00000000;    // optional
            internal const uint BITMAP =  0x00000004;
            internal const uint OWNERDRAW=0x00000100;
            internal const uint POPUP =   0x00000010;
            internal const uint MENUBARBREAK=0x00000020;
            internal const uint MENUBREAK = 0x00000040;

            internal const uint UNHILITE=  0x00000000;    // optional
            /// <summary>
            /// HILITE uses the same bit as MF_CHANGE.
            /// </summary>
            internal const uint HILITE =  0x00000080;

            internal const uint DEFAULT = 0x00001000;
            internal const uint SYSMENU = 0x00002000;
            internal const uint HELP =    0x00004000;
            /// <summary>
            /// RIGHTJUSTIFY and HELP are the same bit.
            /// </summary>
            internal const uint RIGHTJUSTIFY=0x00004000;

            internal const uint MOUSESELECT=0x00008000;


			/// <summary>
			/// Unlike WM and NIN, MF has an internal constructor, so code in the assembly can
			/// create instances even though every member is a constant.
			/// </summary>
			internal MF()
			{
			}
		}


		/// <summary>
		/// Notifications that arrive through the icon's callback message; each is USER plus a small
		/// offset, e.g. BALLOONSHOW = 0x0400 + 2.
		/// </summary>
		internal class NIN
		{
			internal const int BALLOONSHOW = 0x0402;
			internal const int BALLOONTIMEOUT = 0x0404;
			internal const int BALLOONUSERCLICK = 0x0405;


			private NIN()
			{
			}
		}


		/// <summary>
		/// Mirrors a native struct with the size first, then two pointers to UTF-16 strings and an
		/// icon code; C# structs are sequential by default, so the declaration order is the native
		/// order, and Size must hold the marshalled size.
		/// </summary>
		internal struct EDITBALLOONTIP
		{
			public int Size;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Title;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Message;
			public int Icon;
		}


		internal enum NIF
		{
			MESSAGE =    0x00000001,
			ICON =       0x00000002,
			TIP =        0x00000004,
			INFO =       0x00000010
		}


		/// <summary>
		/// Field order and the fixed inline string buffers of 128, 256 and 64 characters must match
		/// the native layout, since Shell_NotifyIcon reads fields by offset; Size must hold
		/// Marshal.SizeOf of this struct so the shell knows which fields are present.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct NOTIFYICONDATA
		{
			public int Size;
			public IntPtr Handle;
			public int ID;
			/// <summary>
			/// A combination of NIF bits naming which of the following fields are valid, e.g.
			/// NIF.MESSAGE | NIF.ICON | NIF.TIP = 0x7.
			/// </summary>
			public int Flags;
			/// <summary>
			/// Message number posted to Handle for mouse and balloon events on the icon; its lParam
			/// carries the event, such as WM_LBUTTONUP or NIN_BALLOONSHOW.
			/// </summary>
			public int CallbackMessage;
			public IntPtr Icon;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
			public string Tip;
			public int State;
			public int StateMask;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
			public string Info;
			/// <summary>
			/// Occupies the native slot that is shared with the balloon timeout.
			/// </summary>
			public int Version;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
			public string InfoTitle;
			public int InfoFlags;
			/// <summary>
			/// Last field, so Size includes it; the shell reads it only when the matching flag is
			/// set in Flags.
			/// </summary>
			public Guid ItemGuid;
		}
	}
}

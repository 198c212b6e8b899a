using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Garlario.Utilities.Gui.Controls
{
	/// <summary>Represents a Windows notification icon.</summary>
	public class NotifyIcon : Component, IShowBalloon
	{
		#region Instance variables
		private NotifyIconMessageHandler window;
		private Win32.NOTIFYICONDATA notifyIconData;

		private EventHandler doubleClickEvent;
		private EventHandler clickEvent;
		private EventHandler mouseUpEvent;
		private EventHandler mouseDownEvent;
		private EventHandler mouseMoveEvent;
		private EventHandler balloonClickEvent;
		private EventHandler balloonShowEvent;
		private EventHandler balloonTimeoutEvent;
		#endregion

		#region Events
		/// <summary>Occurs when the control is double-clicked</summary>
		[Browsable(true),
			Description("Occurs when the control is double-clicked")]
		public event EventHandler DoubleClick
		{
			// Synchronized locks on this instance, so adding or removing handlers for any of these
			// events is serialized with the others and with other locks on this object.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { doubleClickEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { doubleClickEvent -= value; }
		}
		/// <summary>Occurs when the control is clicked</summary>
		[Browsable(true),
			Description("Occurs when the control is clicked")]
		public event EventHandler Click
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { clickEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { clickEvent -= value; }
		}
		[Browsable(true),
			Description("Occurs when the control is clicked and the button moves up")]
		public event EventHandler MouseUp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mouseUpEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mouseUpEvent -= value; }
		}
		/// <summary>Occurs when the control is clicked and the button first moves down</summary>
		[Browsable(true),
			Description("Occurs when the control is clicked and the button first moves down")]
		public event EventHandler MouseDown
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mouseDownEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mouseDownEvent -= value; }
		}
		/// <summary>Occurs when the mouse moves over the control</summary>
		[Browsable(true),
			Description("Occurs when the mouse moves over the control")]
		public event EventHandler MouseMove
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mouseMoveEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mouseMoveEvent -= value; }
		}
		/// <summary>Occurs when the balloon is clicked</summary>
		[Browsable(true),
			Description("Occurs when the balloon is clicked")]
		public event EventHandler BalloonClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { balloonClickEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { balloonClickEvent -= value; }
		}
		/// <summary>Occurs when the balloon is shown</summary>
		[Browsable(true),
			Description("Occurs when the balloon is shown")]
		public event EventHandler BalloonShown
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { balloonShowEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { balloonShowEvent -= value; }
		}
		/// <summary>Occurs when the balloon is hidden after a timeout</summary>
		[Browsable(true),
			Description("Occurs when the balloon is hidden after a timeout")]
		public event EventHandler BalloonTimeout
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { balloonTimeoutEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { balloonTimeoutEvent -= value; }
		}
		#endregion

		#region Properties

		/// <summary>Gets or sets the popup menu associated with this notify icon.</summary>
		/// <value>
		/// The ContextMenu displayed by the notify icon.  The specified ContextMenu must not be associated with any other UI element.
		/// </value>
		[Browsable(true), 
			Description("The popup-menu to show when the user right-clicks the icon")]
		public ContextMenu ContextMenu
		{
			get
			{
				return contextMenu;
			}
			set
			{
				contextMenu = value;
				// At design time only the field is stored; the message window is not touched.
				if (!DesignMode)
				{
					window.ContextMenu = contextMenu;
				}
			}
		}

		/// <summary>Gets or sets the icon to display in the system tray</summary>
		[Browsable(true),
			Description("The icon to display in the system tray")]
		public Icon Icon
		{
			get
			{
				return trayIcon;
			}
			set
			{
				// Null falls back to the "defaultIcon" resource of the executing assembly.
				if (value == null)
				{
				    ResourceManager resources = new ResourceManager("PocketNerd.Windows.Forms.Resources", System.Reflection.Assembly.GetExecutingAssembly());
					trayIcon = (Icon)resources.GetObject("defaultIcon");				
				}
				else
				{
					trayIcon = value;					
				}
				// The shell gets only the icon handle, so the Icon object must stay undisposed
				// while it is shown in the tray.
				this.notifyIconData.Icon = trayIcon.Handle;
				if (!DesignMode)
				{
					// UpdateIcon adds the icon on the first call, so assigning Icon at runtime
					// puts it in the tray when Visible is true.
					UpdateIcon();
				}
			}
		}

		/// <summary>Gets or set the tooltip text that appears when the mouse hovers over the system tray icon</summary>
		/// <value>The text that appears when the mouse hovers over the system tray icon.</value>
		/// <exception cref="InvalidEnumArgumentException">The property value is not a valid enumeration member.</exception>
		/// <exception cref="ArgumentException">The property value represents a string that exceeds 64 characters in length.</exception>
		[Browsable(true),
			Description("The text that will be displayed when the mouse hovers over the icon")]
		public string Text
		{
			get
			{
				return this.notifyIconData.Tip;
			}
			set
			{
				this.notifyIconData.Tip = value;
				// Before the icon has been added, the tip is only stored; the next add sends it.
				if (!DesignMode && taskbarCreated)
				{
					UpdateIcon();
				}
			}
		}

		/// <summary>Gets whether the taskbar has been created.  Used internally for restoring icons after Explorer crashes.</summary>
		/// <value><b>True</b> if a taskbar has been created, <b>false</b> otherwise.</value>
		[Browsable(false)]
		internal bool TaskbarCreated
		{
			get
			{
				return taskbarCreated;
			}
			// Setting this to false makes the next UpdateIcon re-add the icon with NIM_ADD instead
			// of modifying it.
			set
			{
				taskbarCreated = value;
			}
		}
		
		/// <summary>Gets or sets the visibility of the tray icon.</summary>
		[Browsable(true), DefaultValue(true),
			Description("Determines whether the control is visible or hidden")]
		public bool Visible
		{
			get
			{
				return iconVisible;
			}
			set
			{
				iconVisible = value;
				if (!DesignMode)
				{
					// UpdateIcon throws InvalidOperationException while no icon is set, so at
					// runtime Icon must be assigned before Visible is changed.
					UpdateIcon();
				}
			}
		}

		#endregion
		#region Instance Variables

		ContextMenu contextMenu;
		Icon trayIcon;
		bool taskbarCreated;
		bool iconVisible = true;

		#endregion

		/// <summary>Initializes a new instance of the NotifyIcon class.</summary>
		public NotifyIcon()
		{
			// The window is created first because its handle goes into the icon data as the target
			// of the shell's notifications.
			window = new NotifyIconMessageHandler(this);

			notifyIconData = new Win32.NOTIFYICONDATA();
			// The shell reads this size to decide which fields of the structure are present.
			notifyIconData.Size = Marshal.SizeOf(typeof(Win32.NOTIFYICONDATA));
			notifyIconData.Handle = window.Handle;
			notifyIconData.ID = 0; // we only support one icon so we don't really need this.
			notifyIconData.CallbackMessage = 0x800;
			notifyIconData.Version = 5;
		}

		/// <summary>Initializes a new instance of the NotifyIcon class.</summary>
		/// <param name="container">An IContainer that represents the container of the NotifyIcon.</param>
		public NotifyIcon(IContainer container) : this()
		{
			// Registering with the container makes the container dispose this icon with itself.
			container.Add(this);
		}

		#region Methods

		internal void OnDoubleClick(EventArgs e)
		{
			if (doubleClickEvent != null)
			{
				doubleClickEvent(this, e);
			}
		}

		internal void OnClick(EventArgs e)
		{
			if (clickEvent != null)
			{
				clickEvent(this, e);
			}
		}

		internal void OnMouseUp(EventArgs e)
		{
			if (mouseUpEvent != null)
			{
				mouseUpEvent(this, e);
			}
		}

		internal void OnMouseDown(EventArgs e)
		{
			MouseEventArgs mouse = e as MouseEventArgs;
			// A right press shows the menu before MouseDown handlers run; other buttons only raise
			// the event.
			if (mouse != null && mouse.Button == MouseButtons.Right && contextMenu != null)
			{
				// The mouse coordinates are treated as screen coordinates and converted for the
				// window the menu is shown on.
				Point clientPoint = window.PointToClient(new Point(mouse.X, mouse.Y));
				// Bringing the handler window to the foreground first lets the menu close when the
				// user clicks elsewhere.
				window.Activate();
				contextMenu.Show(window, clientPoint);
			}
			if (mouseDownEvent != null)
			{
				mouseDownEvent(this, e);
			}
		}

		internal void OnMouseMove(EventArgs e)
		{
			if (mouseMoveEvent != null)
			{
				mouseMoveEvent(this, e);
			}
		}

		internal void OnBalloonClick(EventArgs e)
		{
			if (balloonClickEvent != null)
			{
				balloonClickEvent(this, e);
			}
		}

		internal void OnBalloonShow(EventArgs e)
		{
			if (balloonShowEvent != null)
			{
				balloonShowEvent(this, e);
			}
		}

		internal void OnBalloonTimeout(EventArgs e)
		{
			if (balloonTimeoutEvent != null)
			{
				balloonTimeoutEvent(this, e);
			}
		}

		/// <summary>
		/// Shows a balloon notification using the specified test.
		/// </summary>
		/// <param name="message">The message to be shown in the balloon.</param>
		public void ShowBalloon(string message)
		{
			ShowBalloon(message, string.Empty, BalloonIcon.None);
		}
		
		/// <summary>
		/// Shows a balloon notification using the specified test.
		/// </summary>
		/// <param name="message">The message to be shown in the balloon.</param>
		/// <param name="title">The title of the balloon.</param>
		public void ShowBalloon(string message, string title)
		{
			ShowBalloon(message, title, BalloonIcon.None);
		}

		/// <summary>
		/// Shows a balloon notification using the specified test.
		/// </summary>
		/// <param name="message">The message to be shown in the balloon.</param>
		/// <param name="title">The title of the balloon.</param>
		/// <param name="balloonIcon">One of the BallonIcon constants indicating what icon to use.</param>
		public void ShowBalloon(string message, string title, BalloonIcon balloonIcon)
		{
			// Only NIF_INFO is set, so this modify changes the balloon fields and leaves icon, tip
			// and callback as they are. The icon must already be in the tray for the modify to act
			// on it.
			notifyIconData.Flags = Win32.NIF_INFO;
			notifyIconData.Info = message;
			notifyIconData.InfoTitle = title;
			// The BalloonIcon value is passed to the shell unchanged as its info flags.
			notifyIconData.InfoFlags = (int)(balloonIcon);

			Win32.Shell_NotifyIcon(Win32.NIM_MODIFY, ref notifyIconData);
		}

		/// <summary>
		/// Releases the resources used by the NotifyIcon.
		/// </summary>
		/// <param name="disposing"><b>true</b> to release managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// The window check makes a second Dispose do nothing. The icon is removed from the
			// tray before its window is destroyed.
			if (disposing && window != null)
			{
				this.iconVisible = false;
				if (trayIcon != null)
				{
					UpdateIcon();
				}

				this.trayIcon = null;
				
				window.Dispose();
				window = null;
			}
			base.Dispose(disposing);
		}

		#endregion

		internal void UpdateIcon()
		{
			if (trayIcon == null)
			{
				throw new InvalidOperationException("You must create a Tray Icon before trying to update it.");
			}
			
			// The flags are reset on every call so that a NIF_INFO left by ShowBalloon does not
			// show the balloon again.
			notifyIconData.Flags = Win32.NIF_MESSAGE | Win32.NIF_ICON | Win32.NIF_TIP;
			if (iconVisible)
			{
				// taskbarCreated records whether the icon is in the tray: the first visible update
				// adds it, later ones modify it, and hiding deletes it. The flag changes whatever
				// the shell call returns.
				if (taskbarCreated)
				{
					Win32.Shell_NotifyIcon(Win32.NIM_MODIFY, ref notifyIconData);
				} 
				else
				{
					taskbarCreated = true;
					Win32.Shell_NotifyIcon(Win32.NIM_ADD, ref notifyIconData);
				}

			} 
			else if (taskbarCreated)
			{
				taskbarCreated = false;
				Win32.Shell_NotifyIcon(Win32.NIM_DELETE, ref notifyIconData);
			}
			
		}

	}

}

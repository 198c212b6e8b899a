using System;
using System.Windows.Forms;

using Garlario.LoggerWrapper;

namespace Garlario.Utilities.Gui
{
    /// <summary>
    /// This form can be used as a base class to automatically monitor "idle" time of the form, that is the time
    /// since the last mouse/keyboard action. If a specific "idle" time is reached a callback is called from the
    /// form's timer tick. The callback is called repeatedly as long as the idle time is reached. If you only need
    /// to be called back once (until another activitiy on the form restarts the "idle" timeout tracking) just set
    /// the CallReactCallbacksOnlyOnce property of this form to TRUE.
    /// The idler monitoring can also be enabled/disabled at runtime and you can specify the time limit of the "idle" time
    /// before the callbacks are called.
    /// Usage: simple add callback functions to the IdleReactCallbacks event.
    /// </summary>
    public class MonitoredForm : Form
    {
        #region Delegates & Events
        public delegate void IdleLimitHandler(Control sender);
        public event IdleLimitHandler IdleReactCallbacks;
        #endregion Delegates & Events

        #region Fields
        /// <summary>
        /// Starts at construction, so the first idle period is timed from when the form was
        /// created.
        /// </summary>
        private DateTime _lastActionOccured = DateTime.Now;
        private Timer _idleTimer;

        /// <summary>By default the form is NOT idle monitoring.</summary>
        private bool _idleMonitoringEnabled = false;
        /// <summary>
        /// The idle limit in minutes. The setter raises 0 to 1.
        /// </summary>
        private uint _minutesOfInactivity = 1;

        private static readonly object _padlockReactOnlyOnce = new object();
        private bool _callReactCallbacksOnlyOnce = true;

        private static readonly object _padlockAlreadyReacted = new object();
        private bool _alreadyReacted = false;
        #endregion Fields

        #region Properties

        public bool CallReactCallbacksOnlyOnce
        {
            get
            {
                return _callReactCallbacksOnlyOnce;
            }
            set
            {
                lock (_padlockReactOnlyOnce)
                {
                    _callReactCallbacksOnlyOnce = value;
                }
            }
        }

        public bool IdleMonitoringEnabled
        {
            get
            {
                return _idleMonitoringEnabled;
            }
            set
            {
                if (value)
                {
                    // Hooks the controls present now; OnLoad hooks the controls present at load.
                    // Controls added after load do not reset the idle time.
                    RegisterMouseMoveAndKeyPressEvent(this); 
                    _idleTimer.Enabled = true;
                }
                else
                {
                    _idleTimer.Enabled = false;
                    UnRegisterMouseMoveAndKeyPressEvent(this);
                }

                _idleMonitoringEnabled = value;
            }
        }

        public uint MinutesOfInactivity
        {
            get
            {
                return _minutesOfInactivity;
            }
            set
            {
                if (value <= 1)
                {
                    _minutesOfInactivity = 1;
                }
                else
                {
                    _minutesOfInactivity = value;
                }
            }
        }
        #endregion Properties

        #region Constructor

        public MonitoredForm()
        {
            _idleTimer = new Timer();
            // Checked every 5 s, so the callback fires up to about 5 s after the limit is reached.
            _idleTimer.Interval = 5000;    // 5 seconds
            _idleTimer.Tick += new EventHandler(idleTimer_Tick);
        }

        public MonitoredForm(bool enableIdleMonitoring) : this()
        {
            IdleMonitoringEnabled = enableIdleMonitoring;
        }

        #endregion Constructor

        #region Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_idleTimer != null)
                {
                    _idleTimer.Enabled = false;
                    _idleTimer.Dispose();
                    _idleTimer = null;
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (_idleMonitoringEnabled)
            {
                UnRegisterMouseMoveAndKeyPressEvent(this);
                RegisterMouseMoveAndKeyPressEvent(this);
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Raises IdleReactCallbacks on the UI thread from the timer tick. Does nothing when no
        /// handler is attached.
        /// </summary>
        protected virtual void OnIdleLimitReached()
        {
            if (IdleReactCallbacks != null)
            {
                IdleReactCallbacks(this);
            }
        }

        #endregion Methods

        /// <summary>
        /// By registering the events we can determine on what action to reset the idle timeout.
        /// </summary>
        protected void RegisterMouseMoveAndKeyPressEvent(Control control)
        {
            // register for keypress event of this control
            control.KeyPress += new KeyPressEventHandler(KeyPressed);
            // register for mouse move event of this control
            control.MouseMove += new MouseEventHandler(MouseMoved);

            // do this for all child controls of this one as well
            foreach (Control c in control.Controls)
            {
                RegisterMouseMoveAndKeyPressEvent(c);
            }
        }

        protected void UnRegisterMouseMoveAndKeyPressEvent(Control control)
        {
            // Removing works because delegates to the same method on the same instance compare
            // equal.
            control.KeyPress -= new KeyPressEventHandler(KeyPressed);
            control.MouseMove -= new MouseEventHandler(MouseMoved);

            foreach (Control c in control.Controls)
            {
                UnRegisterMouseMoveAndKeyPressEvent(c);
            }
        }

        protected void KeyPressed(object sender, KeyPressEventArgs e)
        {
            _lastActionOccured = DateTime.Now;

            Console.WriteLine("key pressed at " + _lastActionOccured.ToLongTimeString());
        }

        protected void MouseMoved(object sender, MouseEventArgs e)
        {
            _lastActionOccured = DateTime.Now;
        }

        /// <summary>
        /// Compares the now time with the time since the last action reported to this form
        /// </summary>
        protected void idleTimer_Tick(Object sender, EventArgs e)
        {
            try
            {
                // Truncated to whole minutes. For example, 1 min 59 s gives 1, so a limit of 1
                // fires at about 60 s.
                int diff = (int)DateTime.Now.Subtract(_lastActionOccured).TotalMinutes;
                if (diff >= _minutesOfInactivity)
                {
                    // In repeat mode, the callback fires on every tick for as long as the form
                    // stays idle.
                    if (!_callReactCallbacksOnlyOnce)
                    {
                        Console.WriteLine("Invoking OnIdleLimitReached() cause multi allowed");
                        OnIdleLimitReached();
                    }
                    else if (_callReactCallbacksOnlyOnce && !_alreadyReacted)
                    {
                        lock (_padlockAlreadyReacted)
                        {
                            _alreadyReacted = true;
                        }
                        Console.WriteLine("Invoking OnIdleLimitReached() cause first time");
                        
                        OnIdleLimitReached();
                    }
                }
                else if (_alreadyReacted)   // no timeout anymore, but _alreadyReacted == TRUE => SET BACK TO FALSE to enable this multiple Msgbox visibility!!
                {
                    lock (_padlockReactOnlyOnce)
                    {
                        _alreadyReacted = false;
                    }
                    Console.WriteLine("Setting back _alreadyReacted to FALSE");
                }
            }
            catch (Exception exc)
            {
                // An exception from a callback is logged and swallowed, so the timer keeps
                // running.
                Log.LogFatal("idleTimer_Tick(): got Exception: ", exc);
            }
        }

    }
}

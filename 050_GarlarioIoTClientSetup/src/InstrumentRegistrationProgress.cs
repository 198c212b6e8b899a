/*
 * Shows a window with an animated progress label while awaiting instrument registration through
 * SetupHelper, then closes itself. RegisterInstrumentAsync sets a busy flag and a fresh
 * cancellation source, and starts a background loop that redraws the label until cancelled.
 * Window_Closing reads the busy flag to block closing while the call is pending. The finally block
 * clears the flag before Close, so that Close is not cancelled.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;
using Garlario.IoT.Client.CloudConnection.Register.Contracts;
using System.Windows.Controls;


namespace Garlario.IoT.Client.Setup
{
    public partial class InstrumentRegistrationProgress : Window, IDisposable
    {
        /// <summary>
        /// Number of dots per cycle; with a 500 ms step one cycle takes 2.5 seconds.
        /// </summary>
        private const int ProgressMessageCount = 5;
        private const int ProgressMessageUpdateDelayTimeout = 500; //500ms
        private readonly SetupHelper _setupHelper;
        public bool IsInstrumentRegistrationSuccess { get; set; }
        private readonly RegistrationRequestModel _registrationRequestModel;
        public RegistrationResponseModel RegistrationResponse { get; set; }

        private bool _alreadyDisposed;
        private bool _isRegistrationInProgress;
        private CancellationTokenSource? _tokenSourceForConnectingLabel;

        private string ProgressMessage
        {
            get;
            set;
        } = string.Empty;

        public InstrumentRegistrationProgress(SetupHelper setupHelper, RegistrationRequestModel regReq)
        {
            _setupHelper = setupHelper;
            _registrationRequestModel = regReq;
            RegistrationResponse = null;
            _isRegistrationInProgress = false;
            IsInstrumentRegistrationSuccess = true;
            InitializeComponent();
        }

        public async Task RegisterInstrumentAsync()
        {
            _isRegistrationInProgress = true;
            // Must be created before InitializeProgressUpdate, which returns without animating
            // when this is null.
            _tokenSourceForConnectingLabel = new CancellationTokenSource();
            ProgressMessage = "Instrument registration is in progress";
            InitializeProgressUpdate();
            try
            {
                // If this throws, the finally block still stops the animation, but the exception
                // propagates and Close is not reached.
                RegistrationResponse = await _setupHelper.RegisterInstrumentAsync(_registrationRequestModel);
            }
            finally
            {
                // Cleared before Close, because Window_Closing cancels any close while this is
                // true.
                _isRegistrationInProgress = false;
                _tokenSourceForConnectingLabel.Cancel();
            }
            Close();
        }

        private void InitializeProgressUpdate()
        {
            if (_tokenSourceForConnectingLabel == null)
            {
                return;
            }

            var token = _tokenSourceForConnectingLabel.Token;
            _ = Task.Run(() =>
              {
                  while (!token.IsCancellationRequested)
                  {
                      // Each pass rebuilds from the bare message, so the label grows "message." up
                      // to five dots and then starts over at one dot.
                      var dots = new StringBuilder(ProgressMessage);
                      for (int dotsCount = 0; dotsCount < ProgressMessageCount; dotsCount++)
                      {
                          dots.Append(".");
                          // A new string is captured per step so the dispatched action shows this
                          // step's text.
                          var contentForDispatcherAction = dots.ToString();

                          // The loop runs on a thread-pool thread, so the label update has to be
                          // marshalled to the UI thread.
                          CallWithAccessCheck(() => ProgressLabel.Content = contentForDispatcherAction);

                          Thread.Sleep(ProgressMessageUpdateDelayTimeout);
                      }
                  }
              }, token);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || _alreadyDisposed)
            {
                return;
            }

            _alreadyDisposed = true;

            _tokenSourceForConnectingLabel?.Dispose();
        }

        private static void CallWithAccessCheck(Action action)
        {
            var dispatcher = Application.Current.Dispatcher;

            if (dispatcher.CheckAccess())
            {
                action();
                return;
            }

            // Invoke blocks the loop until the UI thread has applied the update.
            dispatcher.Invoke(action);
        }

        private void Window_Closing(object sender, CancelEventArgs cancelEvent)
        {
            if (_isRegistrationInProgress)
            {
                // Keeps the user from closing the window while registration is pending.
                cancelEvent.Cancel = true;
            }
        }
    }
}

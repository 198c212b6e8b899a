/*
 * Keeps one process-wide sender that forwards informational protocol messages to EVOware through
 * the last instrument driver assigned to it. The instance is created lazily on first access under
 * a lock. ExecuteMacro sets Driver before a macro runs, and SendInformation needs it set.
 */
using System;
using EvoInstrument;
using Garlario.LoggerWrapper;

namespace Garlario.TELDARA.EVOwareAdapter
{
    class FactsProtocolSender
    {
        #region Members

        private static FactsProtocolSender _instance = null;
        private static object _lockObject = new object();

        private FactsProtocolSender() { }

        private Instrument _myDriver = null;
        private bool _sendError = true;

        #endregion

        #region Properties

        public static FactsProtocolSender Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from creating two
                // instances.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new FactsProtocolSender();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        #region Methods

        public void SendInformation(String pMessage)
        {
            ProtocolContent protocolMsg = new ProtocolContent();
            protocolMsg.Message = pMessage;
            protocolMsg.Status = ErrorState.EVA_INFO;

            _myDriver.SendProtocol(protocolMsg);
        }

        public bool SendError
        {
            set { _sendError = value; }
        }

        public Instrument Driver
        {
            set { _myDriver = value; }
        }
        #endregion
    }
}

/*
 * Carries one Message as event data. The notification macro sets Content to the TELDARAMessage it
 * built, then passes these arguments to WCFEventHost.MessageHandler.
 */
using System;
using Garlario.TELDARA.SystemAdapter;
using Garlario.LoggerWrapper;
using System.ServiceModel.Description;
using System.ServiceModel;
using Garlario.MCS.Contract.Message;
using Garlario.TELDARA.EvoSystemAdapter;
using SCHEDULERLib;

namespace Garlario.TELDARA.SystemAdapter
{
    #region EventArgs
    public class MessageEventArgs : EventArgs
    {
        public Message Content;

        #region constructors

        public MessageEventArgs()
        {

        }

        #endregion
    }

    #endregion
}

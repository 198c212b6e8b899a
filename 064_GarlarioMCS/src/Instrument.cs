/*
 * Represents the instrument-error question message. It overrides the question-message base hooks
 * for the XmlMsgInstrumentError type: schema file, message name, a raw-text parser factory, the
 * Abort, Ignore and Retry buttons, and the display text. It also exposes the device address and
 * command carried in the parsed error. Each accessor casts ApiMsg to XmlMsgInstrumentError, so an
 * instance wrapping another message type throws InvalidCastException on first access.
 */
using System;
using System.Windows.Forms;

using Garlario.MCS;

using EVOApiErrorMsg;

namespace Garlario.MCS
{
    namespace Messages.Standard.EVOware.Error.Question
    {
        public class Instrument : QuestionMessageBase
        {

            #region Constructors
            public Instrument(TargetReceiverDevice receiverDevicetype)
                : base(receiverDevicetype)
            {   
            }

            /// <summary>
            /// Private, and called only by GetInstance to create a fresh message from raw text.
            /// </summary>
            private Instrument(string inMsg)
                : base(inMsg)
            {
            }

            public Instrument(XmlMsgInstrumentError inApiMsg)
                : base(inApiMsg)
            {
            }
            #endregion

            #region Override properties implementation

            /// <summary>
            /// Read from the parsed message on each access; nothing is cached in this class.
            /// </summary>
            public String DeviceAddress
            {
                get { return ((XmlMsgInstrumentError)ApiMsg).deviceAddress; }
            }

            public String DeviceCommand
            {
                get { return ((XmlMsgInstrumentError)ApiMsg).deviceCommand; }
            }

            protected override string MsgName
            {   
                get {
                    return XmlMsgType.InstrumentError.ToString();
                }
            }

            protected override Message GetInstance(string inMsg)
            {
                return new Instrument(inMsg);
            }

            public override string DisplayString
            {
                get
                {
                    // Uses the error description, where the other question messages show a status
                    // or prompt field.
                    return ((XmlMsgInstrumentError)ApiMsg).errorDescription;
                }
                
            }

            protected override string SchemaName
            {
                get { return "InstrumentError.xsd"; }
            }
            #endregion

            protected override Button[] InitializeButtons()
            {
                // Each caption from the parsed message is paired with its ErrorResponseOption:
                // Abort, Ignore or Retry.
                Button[] btns = new Button[] { 
                    new Button(((XmlMsgInstrumentError)ApiMsg).btnAbortCaption, ErrorResponseOption.Abort),
                    new Button(((XmlMsgInstrumentError)ApiMsg).btnIgnoreCaption, ErrorResponseOption.Ignore),
                    new Button(((XmlMsgInstrumentError)ApiMsg).btnRetryCaption, ErrorResponseOption.Retry)};
                return btns;
            }

            protected override void ParsingXmlContent()
            {          
                ((XmlMsgInstrumentError)ApiMsg).ParsingXmlContent();
            }

            /// <summary>
            /// Wraps raw message text in the instrument-error parser type, which is the type every
            /// cast in this class expects.
            /// </summary>
            protected override XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
            {
                return new XmlMsgInstrumentError(inMsg);
            }
        }
    }

}

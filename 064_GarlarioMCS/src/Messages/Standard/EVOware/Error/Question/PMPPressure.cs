/*
 * Wraps a PMP pressure error as a question message. GetEVOApiErrorMsgInstance builds an
 * XmlMsgPMPPressureError from raw text. The other members cast ApiMsg back to it to show the
 * PMPPressureError text and build four buttons.
 */
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    public class PMPPressure : QuestionMessageBase
    {
        protected override string SchemaName
        {
            // Unlike most of the sibling messages, this schema file name has no Error suffix.
            get { return "PMPPressure.xsd"; }
        }

        protected override string MsgName
        {
            get { return EVOApiErrorMsg.XmlMsgType.PMPPressure.ToString(); }
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgPMPPressureError)ApiMsg;
                // Shows the PMPPressureError field of the payload.
                return msg.PMPPressureError;
            }
        }

        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.XmlMsgPMPPressureError)ApiMsg;
            // btnDispBackContinueCaption is paired with DisposePipetteNone, and
            // btnDispBackAbortCaption with DisposeBackAbort.
            return new[]
            {
                new Button(msg.btnDispBackContinueCaption, EVOApiErrorMsg.ErrorResponseOption.DisposePipetteNone),
                new Button(msg.btnDispBackAbortCaption, EVOApiErrorMsg.ErrorResponseOption.DisposeBackAbort),
                new Button(msg.btnAbortCaption, EVOApiErrorMsg.ErrorResponseOption.Abort),
                new Button(msg.btnHelpCaption, EVOApiErrorMsg.ErrorResponseOption.Help)
            };
        }

       protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgPMPPressureError)ApiMsg;
            // Throws InvalidCastException if ApiMsg holds another payload type.
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new EVOApiErrorMsg.XmlMsgPMPPressureError(inMsg);
        }

        public PMPPressure(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; GetInstance uses it to build from raw text.
        /// </summary>
        private PMPPressure(string inMsg)
            : base(inMsg)
        {
        }

        public PMPPressure(EVOApiErrorMsg.XmlMsgPMPPressureError inApiMsg)
            : base(inApiMsg) { }

        protected override Message GetInstance(string inMsg)
        {
            return new PMPPressure(inMsg);
        }
    }
}

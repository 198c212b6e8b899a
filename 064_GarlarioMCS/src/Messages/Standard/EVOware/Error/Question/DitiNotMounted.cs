/*
 * Wraps a DiTi not mounted error as a question message. Raw text becomes an
 * XmlMsgDiTiNotMountedError via GetEVOApiErrorMsgInstance. The other members cast ApiMsg to that
 * type to show its DiTiStatus and build five buttons.
 */
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    public class DitiNotMounted : QuestionMessageBase
    {
        public DitiNotMounted(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; GetInstance is the way in from raw text.
        /// </summary>
        private DitiNotMounted(string inMsg)
            : base(inMsg)
        {
        }

        public DitiNotMounted(EVOApiErrorMsg.XmlMsgDiTiNotMountedError inApiMsg)
            : base(inApiMsg) { }

        protected override string MsgName
        {
            // The name comes from the DiTiNoExists enum member, not one matching the class name,
            // so this message is identified as DiTiNoExists.
            get { return EVOApiErrorMsg.XmlMsgType.DiTiNoExists.ToString(); }
        }

        protected override Message GetInstance(string inMsg)
        {
            return new DitiNotMounted(inMsg);
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgDiTiNotMountedError)ApiMsg;
                return msg.DiTiStatus;
            }
        }

        protected override string SchemaName
        {
            get { return "DitiNotMountedError.xsd"; }
        }

        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDiTiNotMountedError)ApiMsg;
            // Buttons run from Retry first to Help last. Retry maps to RetrySameSpot, and the two
            // continue captions map to ContinuePipetteNone and ContinuePipette.
            return new[]
            {
                new Button(msg.btnRetry, EVOApiErrorMsg.ErrorResponseOption.RetrySameSpot),
                new Button(msg.btnContinueNothing, EVOApiErrorMsg.ErrorResponseOption.ContinuePipetteNone),
                new Button(msg.btnContinuePipette, EVOApiErrorMsg.ErrorResponseOption.ContinuePipette),
                new Button(msg.btnAbort, EVOApiErrorMsg.ErrorResponseOption.Abort),
                new Button(msg.btnHelp, EVOApiErrorMsg.ErrorResponseOption.Help)
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDiTiNotMountedError)ApiMsg;
            // Throws InvalidCastException if ApiMsg holds another payload type.
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new EVOApiErrorMsg.XmlMsgDiTiNotMountedError(inMsg);
        }
    }
}

/*
 * Wraps a DiTi TEMO error as a question message. Its payload is an XmlMsgDiTiTEMOError built by
 * GetEVOApiErrorMsgInstance, and it supplies the user prompt and three button captions through
 * casts of ApiMsg.
 */
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    public class DitiTemo : QuestionMessageBase
    {
        public DitiTemo(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; reached only through GetInstance.
        /// </summary>
        private DitiTemo(string inMsg)
            : base(inMsg)
        {
        }

        public DitiTemo(EVOApiErrorMsg.XmlMsgDiTiTEMOError inApiMsg)
            : base(inApiMsg) { }

        protected override string MsgName
        {
            // The enum member DiTiTEMO is capitalised differently from the class, and the name
            // string follows the enum.
            get { return EVOApiErrorMsg.XmlMsgType.DiTiTEMO.ToString(); }
        }

        protected override Message GetInstance(string inMsg)
        {
            return new DitiTemo(inMsg);
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgDiTiTEMOError)ApiMsg;
                return msg.userPrompt;
            }
        }

        protected override string SchemaName
        {
            get { return "DitiTemoError.xsd"; }
        }

        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDiTiTEMOError)ApiMsg;
            // btnIgnContinueCaption maps to ContinuePipette, and btnRetryCaption maps to the plain
            // Retry option rather than RetrySameSpot.
            return new[]
            {
                new Button(msg.btnAbortCaption, EVOApiErrorMsg.ErrorResponseOption.Abort),
                new Button(msg.btnIgnContinueCaption, EVOApiErrorMsg.ErrorResponseOption.ContinuePipette),
                new Button(msg.btnRetryCaption, EVOApiErrorMsg.ErrorResponseOption.Retry)
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDiTiTEMOError)ApiMsg;
            // Throws InvalidCastException if ApiMsg holds another payload type.
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new EVOApiErrorMsg.XmlMsgDiTiTEMOError(inMsg);
        }
    }
}

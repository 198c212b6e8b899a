/*
 * Wraps a DiTi fetch error as a question message. GetEVOApiErrorMsgInstance turns raw text into an
 * XmlMsgDiTiFetchError, and ParsingXmlContent delegates to that object. DisplayString and
 * InitializeButtons then read its fields through a cast of ApiMsg.
 */
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    public class DitiFetch : QuestionMessageBase
    {
        public DitiFetch(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; GetInstance is the path for building from raw text.
        /// </summary>
        private DitiFetch(string inMsg)
            : base(inMsg)
        {
        }

        public DitiFetch(EVOApiErrorMsg.XmlMsgDiTiFetchError inApiMsg)
            : base(inApiMsg) { }
        protected override string SchemaName
        {
            get { return "DitiFetchError.xsd"; }
        }

        protected override string MsgName
        {
            // The enum member is spelled DiTiFetch, so the name string keeps that capitalisation,
            // unlike the class name DitiFetch.
            get { return EVOApiErrorMsg.XmlMsgType.DiTiFetch.ToString(); }
        }

        protected override Message GetInstance(string inMsg)
        {
            return new DitiFetch(inMsg);
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgDiTiFetchError)ApiMsg;
                return msg.DiTiStatus;
            }
        }

        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDiTiFetchError)ApiMsg;
            // btnRetry maps to RetrySameSpot and btnTryNext to TryNext, so the two retry choices
            // stay distinct responses.
            return new[]
            {
                new Button(msg.btnAbort, EVOApiErrorMsg.ErrorResponseOption.Abort),
                new Button(msg.btnHelp, EVOApiErrorMsg.ErrorResponseOption.Help),
                new Button(msg.btnRetry, EVOApiErrorMsg.ErrorResponseOption.RetrySameSpot),
                new Button(msg.btnTryNext, EVOApiErrorMsg.ErrorResponseOption.TryNext)
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDiTiFetchError)ApiMsg;
            // Throws InvalidCastException if ApiMsg holds another payload type.
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new EVOApiErrorMsg.XmlMsgDiTiFetchError(inMsg);
        }
    }
}

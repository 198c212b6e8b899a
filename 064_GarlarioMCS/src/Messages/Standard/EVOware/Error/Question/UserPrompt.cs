/*
 * Wraps a user prompt as a question message with OK and Cancel answers. GetEVOApiErrorMsgInstance
 * builds an XmlMsgUserPrompt from raw text. DisplayString reads its MessageText through that
 * concrete class, while InitializeButtons and ParsingXmlContent go through IXmlMsgUserPrompt.
 */
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    public class UserPrompt : QuestionMessageBase
    {
        public UserPrompt(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; GetInstance is the way in from raw text.
        /// </summary>
        private UserPrompt(string inMsg)
            : base(inMsg)
        {
        }

        public UserPrompt(EVOApiErrorMsg.XmlMsgUserPrompt inApiMsg)
            : base(inApiMsg) { }

        protected override string MsgName
        {
            get { return EVOApiErrorMsg.XmlMsgType.UserPrompt.ToString(); }
        }

        protected override Message GetInstance(string inMsg)
        {
            return new UserPrompt(inMsg);
        }

        public override string DisplayString
        {
            get
            {
                // Needs the concrete XmlMsgUserPrompt; any other ApiMsg type throws
                // InvalidCastException here even if it implements IXmlMsgUserPrompt.
                var msg = (EVOApiErrorMsg.XmlMsgUserPrompt)ApiMsg;
                return msg.MessageText;
            }
        }

        protected override string SchemaName
        {
            get { return "UserPrompt.xsd"; }
        }

        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.IXmlMsgUserPrompt)ApiMsg;
            // Only the two captions are read from the payload; the response options are fixed.
            return new[]
            {
                new Button(msg.btnCancelCaption, EVOApiErrorMsg.ErrorResponseOption.Cancel),
                new Button(msg.btnOKCaption, EVOApiErrorMsg.ErrorResponseOption.OK)
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.IXmlMsgUserPrompt)ApiMsg;
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new EVOApiErrorMsg.XmlMsgUserPrompt(inMsg);
        }
    }
}

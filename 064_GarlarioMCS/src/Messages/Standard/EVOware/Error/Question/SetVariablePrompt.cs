/*
 * Wraps a set-variable prompt as a question message with OK and Cancel answers.
 * GetEVOApiErrorMsgInstance builds an XmlMsgSetVariablePrompt from raw text. DisplayString reads
 * its QueryText through the concrete class, while InitializeButtons and ParsingXmlContent use the
 * IXmlMsgSetVariablePrompt interface.
 */
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    public class SetVariablePrompt : QuestionMessageBase
    {
        public SetVariablePrompt(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; raw text reaches it only via GetInstance.
        /// </summary>
        private SetVariablePrompt(string inMsg)
            : base(inMsg)
        {
        }

        public SetVariablePrompt(EVOApiErrorMsg.XmlMsgSetVariablePrompt inApiMsg)
            : base(inApiMsg) { }

        protected override string MsgName
        {
            // The name string is the identifier SetVariablePrompt from XmlMsgType.
            get { return EVOApiErrorMsg.XmlMsgType.SetVariablePrompt.ToString(); }
        }

        protected override Message GetInstance(string inMsg)
        {
            return new SetVariablePrompt(inMsg);
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgSetVariablePrompt)ApiMsg;
                return msg.QueryText;
            }
        }

        protected override string SchemaName
        {
            // Returns the .xsd file name tied to this message.
            get { return "SetVariablePrompt.xsd"; }
        }

        protected override Button[] InitializeButtons()
        {
            // This is a cast to the interface, so any ApiMsg that implements
            // IXmlMsgSetVariablePrompt works here. DisplayString instead requires the concrete
            // XmlMsgSetVariablePrompt.
            var msg = (EVOApiErrorMsg.IXmlMsgSetVariablePrompt)ApiMsg;
            return new[]
            {
                new Button(msg.btnCancelCaption, EVOApiErrorMsg.ErrorResponseOption.Cancel),
                new Button(msg.btnOKCaption, EVOApiErrorMsg.ErrorResponseOption.OK)
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.IXmlMsgSetVariablePrompt)ApiMsg;
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new EVOApiErrorMsg.XmlMsgSetVariablePrompt(inMsg);
        }
    }
}

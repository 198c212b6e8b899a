/*
 * Wraps a grip error as a question message. Raw text becomes an XmlMsgGripError through
 * GetEVOApiErrorMsgInstance. Every other member casts ApiMsg back to that type, showing its
 * errorPrompt and offering Abort, Help, Ignore and Retry.
 */
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    public class Grip : QuestionMessageBase
    {
        public Grip(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; GetInstance is the only way to build from raw text.
        /// </summary>
        private Grip(string inMsg)
            : base(inMsg)
        {
        }

        public Grip(EVOApiErrorMsg.XmlMsgGripError inApiMsg)
            : base(inApiMsg) { }

        protected override string SchemaName
        {
            get { return "GripError.xsd"; }
        }

        protected override string MsgName
        {
            // The name string is the identifier Grip from XmlMsgType, so renaming that member
            // changes it.
            get { return EVOApiErrorMsg.XmlMsgType.Grip.ToString(); }
        }

        protected override Message GetInstance(string inMsg)
        {
            return new Grip(inMsg);
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgGripError)ApiMsg;
                return msg.errorPrompt;
            }
        }

        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.XmlMsgGripError)ApiMsg;
            // Each Button pairs a caption from the payload with a response option; Ignore and
            // Retry map to the plain options.
            return new[]
            {
                new Button(msg.btnAbortCaption, EVOApiErrorMsg.ErrorResponseOption.Abort),
                new Button(msg.btnHelpCaption, EVOApiErrorMsg.ErrorResponseOption.Help),
                new Button(msg.btnIgnoreCaption, EVOApiErrorMsg.ErrorResponseOption.Ignore),
                new Button(msg.btnRetryCaption, EVOApiErrorMsg.ErrorResponseOption.Retry)
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgGripError)ApiMsg;
            // Throws InvalidCastException if ApiMsg holds another payload type.
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new EVOApiErrorMsg.XmlMsgGripError(inMsg);
        }
    }
}

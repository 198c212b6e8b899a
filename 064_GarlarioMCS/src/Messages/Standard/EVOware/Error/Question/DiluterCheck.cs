/*
 * Wraps a diluter check error as a question message whose payload is an XmlMsgDiluterCheckError.
 * GetEVOApiErrorMsgInstance builds that payload from raw text, and the other members read it back
 * through casts of ApiMsg. The message shows the error prompt and offers only two answers, Cancel
 * and Ignore.
 */
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    /// <summary>
    /// There is no SchemaName override here, so the value inherited from QuestionMessageBase
    /// applies.
    /// </summary>
    public class DiluterCheck : QuestionMessageBase
    {
        public DiluterCheck(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Reachable only through GetInstance, which builds a new instance from raw text.
        /// </summary>
        private DiluterCheck(string inMsg)
            : base(inMsg)
        {
        }

        public DiluterCheck(EVOApiErrorMsg.XmlMsgDiluterCheckError inApiMsg)
            : base(inApiMsg) { }

        protected override string MsgName
        {
            get { return EVOApiErrorMsg.XmlMsgType.DiluterCheck.ToString(); }
        }

        protected override Message GetInstance(string inMsg)
        {
            return new DiluterCheck(inMsg);
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgDiluterCheckError)ApiMsg;
                return msg.errorPrompt;
            }
        }

        protected override Button[] InitializeButtons()
        {
            // Throws InvalidCastException if ApiMsg holds any other payload type.
            var msg = (EVOApiErrorMsg.XmlMsgDiluterCheckError)ApiMsg;
            return new[]
            {
                new Button(msg.btnCancelCaption, EVOApiErrorMsg.ErrorResponseOption.Cancel),
                new Button(msg.btnIgnoreCaption, EVOApiErrorMsg.ErrorResponseOption.Ignore)
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDiluterCheckError)ApiMsg;
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new EVOApiErrorMsg.XmlMsgDiluterCheckError(inMsg);
        }
    }
}

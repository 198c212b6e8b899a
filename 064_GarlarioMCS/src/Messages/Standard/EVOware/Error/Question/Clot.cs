/*
 * Wraps a clot error as a question message. Raw text becomes an XmlMsgClotError through
 * GetEVOApiErrorMsgInstance, and every other member casts ApiMsg back to that type to read its
 * fields. DisplayString shows the tip status, and InitializeButtons offers five answers, each
 * caption paired with a response option.
 */
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    public class Clot : QuestionMessageBase
    {

        protected override string SchemaName
        {
            get { return "ClotError.xsd"; }
        }

        protected override string MsgName
        {
            get
            {
                // The name string is the identifier Clot from XmlMsgType.
                return EVOApiErrorMsg.XmlMsgType.Clot.ToString();
            }
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgClotError)ApiMsg;
                return msg.tipStatus;
            }
        }

        protected override Button[] InitializeButtons()
        {
            // btnContIgnore and btnHelp carry no Caption suffix, unlike the other three fields,
            // but they are used the same way.
            var msg = (EVOApiErrorMsg.XmlMsgClotError)ApiMsg;
            return new[]
            {
                new Button(msg.btnContIgnore, EVOApiErrorMsg.ErrorResponseOption.ContinueIgnore),
                new Button(msg.btnDispPipetNoneCaption, EVOApiErrorMsg.ErrorResponseOption.DisposePipetteNone),
                new Button(msg.btnDispRetryCaption, EVOApiErrorMsg.ErrorResponseOption.DisposeRetry),
                new Button(msg.btnGoWithClotCaption, EVOApiErrorMsg.ErrorResponseOption.GoWithClot),
                new Button(msg.btnHelp, EVOApiErrorMsg.ErrorResponseOption.Help)
            };
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new EVOApiErrorMsg.XmlMsgClotError(inMsg);
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgClotError)ApiMsg;
            msg.ParsingXmlContent();
        }

        public Clot(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private, so raw text reaches this constructor only via GetInstance.
        /// </summary>
        private Clot(string inMsg)
            : base(inMsg)
        {
        }

        public Clot(EVOApiErrorMsg.XmlMsgClotError inApiMsg)
            : base(inApiMsg) { }

        protected override Message GetInstance(string inMsg)
        {
            return new Clot(inMsg);
        }
    }
}

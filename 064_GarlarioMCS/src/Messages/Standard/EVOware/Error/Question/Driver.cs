/*
 * Wraps a driver error as a question message with a single OK answer. GetEVOApiErrorMsgInstance
 * builds an XmlMsgDriverError from raw text. DisplayString, InitializeButtons and
 * ParsingXmlContent each cast ApiMsg back to that type.
 */
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    public class Driver : QuestionMessageBase
    {
        public Driver(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; raw text reaches it only via GetInstance.
        /// </summary>
        private Driver(string inMsg)
            : base(inMsg)
        {
        }

        public Driver(EVOApiErrorMsg.XmlMsgDriverError inApiMsg)
            : base(inApiMsg) { }

        protected override string SchemaName
        {
            get { return "DriverError.xsd"; }
        }

        protected override string MsgName
        {
            get { return EVOApiErrorMsg.XmlMsgType.Driver.ToString(); }
        }

        protected override Message GetInstance(string inMsg)
        {
            return new Driver(inMsg);
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgDriverError)ApiMsg;
                // Shows errorPrompt from the parsed payload.
                return msg.errorPrompt;
            }
        }

        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDriverError)ApiMsg;
            // Returns a one-element array: the OK caption paired with the OK option.
            return new[]
            {
                new Button(msg.btnOKCaption, EVOApiErrorMsg.ErrorResponseOption.OK),
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDriverError)ApiMsg;
            // Throws InvalidCastException if ApiMsg holds another payload type.
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new EVOApiErrorMsg.XmlMsgDriverError(inMsg);
        }
    }
}

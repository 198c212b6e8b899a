// ReSharper disable once CheckNamespace
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    /// <summary>
    /// Question message for a WRC error. Each member casts ApiMsg to XmlMsgWRCError, so ApiMsg must
    /// hold that type or the cast throws InvalidCastException.
    /// </summary>
    public class WRC : QuestionMessageBase
    {
        protected override string SchemaName
        {
            get { return "WRCError.xsd"; }
        }

        protected override string MsgName
        {
            // The name string is the identifier WRC from XmlMsgType.
            get { return EVOApiErrorMsg.XmlMsgType.WRC.ToString(); }
        }

        /// <summary>
        /// Exposes the payload's errorNumber as a string, separate from the description that
        /// DisplayString shows.
        /// </summary>
        public string ErrorNumber
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgWRCError)ApiMsg;
                return msg.errorNumber;
            }
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgWRCError)ApiMsg;
                // Shows errorDescription, not the error number.
                return msg.errorDescription;
            }
        }

        public WRC(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; GetInstance uses it to build from raw text.
        /// </summary>
        private WRC(string inMsg)
            : base(inMsg)
        {
        }

        public WRC(EVOApiErrorMsg.XmlMsgWRCError inApiMsg)
            : base(inApiMsg) { }

        protected override Message GetInstance(string inMsg)
        {
            return new WRC(inMsg);
        }

        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.XmlMsgWRCError)ApiMsg;
            // Three answers, Abort, Ignore and Retry; Retry maps to the plain Retry option rather
            // than RetrySameSpot.
            return new[]
            {
                new Button(msg.btnAbortCaption, EVOApiErrorMsg.ErrorResponseOption.Abort),
                new Button(msg.btnIgnoreCaption, EVOApiErrorMsg.ErrorResponseOption.Ignore),
                new Button(msg.btnRetryCaption, EVOApiErrorMsg.ErrorResponseOption.Retry)
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgWRCError)ApiMsg;
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            // Builds the typed payload that every cast in this class expects.
            return new EVOApiErrorMsg.XmlMsgWRCError(inMsg);
        }
    }
}

// ReSharper disable once CheckNamespace
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    /// <summary>
    /// Every member below casts ApiMsg to XmlMsgBarcodeError, so ApiMsg must hold that type; any
    /// other payload type throws InvalidCastException on first access.
    /// </summary>
    public class Barcode : QuestionMessageBase
    {
        protected override string MsgName
        {
            // The name string is the identifier of the Barcode member of XmlMsgType, so renaming
            // that member changes this string.
            get { return EVOApiErrorMsg.XmlMsgType.Barcode.ToString(); }
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgBarcodeError)ApiMsg;
                // Shows the errorPrompt field of the parsed payload.
                return msg.errorPrompt;
            }
        }

        /// <summary>
        /// Five buttons, each pairing a caption read from the payload with a response option, in
        /// the order Cancel, Enter, Help, Overwrite, Retry.
        /// </summary>
        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.XmlMsgBarcodeError)ApiMsg;
            return new[]
            {
                new Button(msg.btnCancelCaption, EVOApiErrorMsg.ErrorResponseOption.Cancel),
                new Button(msg.btnEnterCaption, EVOApiErrorMsg.ErrorResponseOption.Enter),
                new Button(msg.btnHelpCaption, EVOApiErrorMsg.ErrorResponseOption.Help),
                new Button(msg.btnOverwriteCaption, EVOApiErrorMsg.ErrorResponseOption.Overwrite),
                new Button(msg.btnRetryCaption, EVOApiErrorMsg.ErrorResponseOption.Retry)
            };
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            // Builds the typed payload from raw text; the casts in the other members rely on this
            // returning an XmlMsgBarcodeError.
            return new EVOApiErrorMsg.XmlMsgBarcodeError(inMsg);
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgBarcodeError)ApiMsg;
            msg.ParsingXmlContent();
        }

        protected override string SchemaName
        {
            get { return "BarcodeError.xsd"; }
        }

        public Barcode(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private, so code outside the class builds from raw text only through GetInstance.
        /// </summary>
        private Barcode(string inMsg)
            : base(inMsg)
        {
        }

        public Barcode(EVOApiErrorMsg.XmlMsgBarcodeError inApiMsg)
            : base(inApiMsg) { }

        protected override Message GetInstance(string inMsg)
        {
            return new Barcode(inMsg);
        }
    }
}

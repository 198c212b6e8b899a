// ReSharper disable once CheckNamespace
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    /// <summary>
    /// Question message for a DiTi mounted error. ApiMsg must hold an XmlMsgDiTiMountedError, since
    /// each member below casts to it and any other type throws InvalidCastException.
    /// </summary>
    public class DitiMounted : QuestionMessageBase
    {
        public DitiMounted(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; raw text comes in only through GetInstance.
        /// </summary>
        private DitiMounted(string inMsg)
            : base(inMsg)
        {
        }

        public DitiMounted(EVOApiErrorMsg.XmlMsgDiTiMountedError inApiMsg)
            : base(inApiMsg) { }

        protected override string MsgName
        {
            // The name string is the identifier DiTiMounted from XmlMsgType.
            get { return EVOApiErrorMsg.XmlMsgType.DiTiMounted.ToString(); }
        }

        protected override Message GetInstance(string inMsg)
        {
            return new DitiMounted(inMsg);
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgDiTiMountedError)ApiMsg;
                // Shows the DiTiStatus field of the parsed payload.
                return msg.DiTiStatus;
            }
        }

        protected override string SchemaName
        {
            get { return "DitiMountedError.xsd"; }
        }

        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDiTiMountedError)ApiMsg;
            // Each caption field is paired here with its response option. The eject caption sends
            // EjectAndContinuePipette, and btnDiTiContPipetNoneCaption sends ContinuePipetteNone.
            return new[]
            {
                new Button(msg.btnAbortCaption, EVOApiErrorMsg.ErrorResponseOption.Abort),
                new Button(msg.btnDiTiContPipetNoneCaption, EVOApiErrorMsg.ErrorResponseOption.ContinuePipetteNone),
                new Button(msg.btnEjectThenMountNewDiTiCaption, EVOApiErrorMsg.ErrorResponseOption.EjectAndContinuePipette),
                new Button(msg.btnHelpCaption, EVOApiErrorMsg.ErrorResponseOption.Help),
                new Button(msg.btnRetrySameSpotCaption, EVOApiErrorMsg.ErrorResponseOption.RetrySameSpot)
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDiTiMountedError)ApiMsg;
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            // Builds the typed payload that every cast in this class expects.
            return new EVOApiErrorMsg.XmlMsgDiTiMountedError(inMsg);
        }
    }
}

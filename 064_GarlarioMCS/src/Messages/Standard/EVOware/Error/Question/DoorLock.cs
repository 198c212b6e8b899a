// ReSharper disable once CheckNamespace
namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
    /// <summary>
    /// Question message for a door lock error. Every member casts ApiMsg to XmlMsgDoorLockError, so
    /// ApiMsg must hold that type or the cast throws InvalidCastException.
    /// </summary>
    public class DoorLock : QuestionMessageBase
    {
        public DoorLock(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype) { }

        /// <summary>
        /// Private; GetInstance uses it to build a new message from raw text.
        /// </summary>
        private DoorLock(string inMsg)
            : base(inMsg)
        {
        }

        public DoorLock(EVOApiErrorMsg.XmlMsgDoorLockError inApiMsg)
            : base(inApiMsg) { }

        protected override Message GetInstance(string inMsg)
        {
            return new DoorLock(inMsg);
        }

        protected override string MsgName
        {
            // The enum member is spelled Doorlock, with a lower-case l, and the name string
            // follows it exactly.
            get { return EVOApiErrorMsg.XmlMsgType.Doorlock.ToString(); }
        }

        public override string DisplayString
        {
            get
            {
                var msg = (EVOApiErrorMsg.XmlMsgDoorLockError)ApiMsg;

                // Shows userPrompt from the parsed payload.
                return msg.userPrompt;
            }
        }

        protected override string SchemaName
        {
            get { return "DoorLockError.xsd"; }
        }

        protected override Button[] InitializeButtons()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDoorLockError)ApiMsg;
            // Three answers, Cancel, Help and SwitchLock, each with the caption the payload
            // carries.
            return new[]
            {
                new Button(msg.btnCancelCaption, EVOApiErrorMsg.ErrorResponseOption.Cancel),
                new Button(msg.btnHelpCaption, EVOApiErrorMsg.ErrorResponseOption.Help),
                new Button(msg.btnSwitchLockCaption, EVOApiErrorMsg.ErrorResponseOption.SwitchLock)
            };
        }

        protected override void ParsingXmlContent()
        {
            var msg = (EVOApiErrorMsg.XmlMsgDoorLockError)ApiMsg;
            msg.ParsingXmlContent();
        }

        protected override EVOApiErrorMsg.XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            // Builds the typed payload that the casts above depend on.
            return new EVOApiErrorMsg.XmlMsgDoorLockError(inMsg);
        }
    }
}

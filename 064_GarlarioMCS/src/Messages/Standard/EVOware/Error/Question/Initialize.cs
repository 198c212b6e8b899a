/*
 * Question message for a hardware initialization error. It wraps an XmlMsgInitializeError, shows
 * its errorPrompt, exposes the driver name through DiverName, and offers OK and Cancel buttons
 * with captions from the API object.
 */
using EVOApiErrorMsg;
using Garlario.Utilities.Xml;

namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
	/// <summary>
	/// Summary description for Initialize.
	/// </summary>
	public class Initialize : QuestionMessageBase
	{
		protected override string SchemaName
		{
			get
			{
				return "InitializeError.xsd";
			}
		}
		protected override string MsgName
		{
			get
			{
				return XmlMsgType.hwInitError.ToString();
			}
		}

		public override string DisplayString
		{
			get
			{
                return ((XmlMsgInitializeError)ApiMsg).errorPrompt;
			}
		}
		/// <summary>
		/// Reads driverName from the parsed API object; the property keeps the spelling DiverName.
		/// </summary>
		public string DiverName
		{
			get
			{
                return ((XmlMsgInitializeError)ApiMsg).driverName;
			}
		}

        public Initialize(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype)
        {
        }

        private Initialize(string inMsg)
            : base(inMsg)
        {
        }

        /// <summary>
        /// The base constructor calls InitializeButtons on inApiMsg and gives the instance a new
        /// MsgID.
        /// </summary>
        public Initialize(XmlMsgInitializeError inApiMsg)
            : base(inApiMsg)
		{
		}

		protected override Message GetInstance(string inMsg)
		{
			return new Initialize(inMsg);
		}

		protected override Button[] InitializeButtons()
		{
			// Filter entries are matched by position, so the first filter child configures OK and
			// the second configures Cancel.
			return new Button[]
				{
					new Button(((XmlMsgInitializeError)(ApiMsg)).btnOKCaption,EVOApiErrorMsg.ErrorResponseOption.ok),
					new Button(((XmlMsgInitializeError)(ApiMsg)).btnCancelCaption,EVOApiErrorMsg.ErrorResponseOption.cancel)
				};
		}

        protected override void ParsingXmlContent()
        {
            ((XmlMsgInitializeError)ApiMsg).ParsingXmlContent();
        }

        protected override XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new XmlMsgInitializeError(inMsg);
        }

    }
}

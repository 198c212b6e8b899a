/*
 * Question message for a LAC error. It wraps an XmlMsgLACError, shows its errorDescription, and
 * offers abort and ignore buttons.
 */
using EVOApiErrorMsg;
using Garlario.Utilities.Xml;

namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
	/// <summary>
	/// Summary description for LAC.
	/// </summary>
	public class LAC : QuestionMessageBase
	{
        public LAC(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype)
        {
        }

        /// <summary>
        /// Private; only GetInstance reaches it, to parse message text.
        /// </summary>
        private LAC(string inMsg)
            : base(inMsg)
        {
        }

		/// <summary>
		/// The base constructor builds the buttons and assigns a new MsgID.
		/// </summary>
		public LAC(XmlMsgLACError inApiMsg) : base(inApiMsg)
		{
		}

		protected override string MsgName
		{
			get
			{
				return XmlMsgType.lacError.ToString();
			}
		}

		protected override Message GetInstance(string inMsg)
		{
			return new LAC(inMsg);
		}

		public override string DisplayString
		{
			get
			{
                return ((XmlMsgLACError)ApiMsg).errorDescription;
			}
		}

		protected override string SchemaName
		{
			get
			{
				return "LACError.xsd";
			}
		}

		protected override Button[] InitializeButtons()
		{
			// The captions and parsing are read through the IXmlMsgLACError interface rather than
			// the class, so ApiMsg only needs to implement that interface for these two members.
			return new Button[] 
				{
                    new Button(((IXmlMsgLACError)ApiMsg).btnAbortCaption,EVOApiErrorMsg.ErrorResponseOption.abort),
                    new Button(((IXmlMsgLACError)ApiMsg).btnIgnoreCaption, EVOApiErrorMsg.ErrorResponseOption.ignore)
				};
		}

        protected override void ParsingXmlContent()
        {
            ((IXmlMsgLACError) ApiMsg).ParsingXmlContent();
        }

        protected override XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new XmlMsgLACError(inMsg);
        }
	}
}

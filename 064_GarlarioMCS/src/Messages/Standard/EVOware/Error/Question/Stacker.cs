/*
 * Question message for a stacker error. It wraps an XmlMsgStackerError, shows its
 * errorDescription, exposes its error number, and offers abort, ignore and retry buttons captioned
 * from the API object.
 */
using EVOApiErrorMsg;
using Garlario.Utilities.Xml;

namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
	/// <summary>
	/// Summary description for Stacker.
	/// </summary>
	public class Stacker : QuestionMessageBase
	{

		protected override string SchemaName
		{
			get
			{
				return "StackerError.xsd";
			}
		}

		protected override string MsgName
		{
			get
			{
				return XmlMsgType.stackerError.ToString();
			}
		}

		public string ErrorNumber
		{
			get
			{
                // Returned as the raw string from the parsed message; it is not converted to a
                // number.
                return ((XmlMsgStackerError)ApiMsg).errorNo;

			}
		}

		public override string DisplayString
		{
			get
			{
                return ((XmlMsgStackerError)ApiMsg).errorDescription;
			}
		}

        public Stacker(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype)
        {
        }

        /// <summary>
        /// Private; only GetInstance calls it, so parsing goes through the base string constructor.
        /// </summary>
        private Stacker(string inMsg)
            : base(inMsg)
        {
        }

        /// <summary>
        /// The base constructor calls InitializeButtons on this object and assigns a new MsgID.
        /// </summary>
        public Stacker(XmlMsgStackerError inApiMsg) : base(inApiMsg)
		{
		}
		
		protected override Message GetInstance(string inMsg)
		{
			return new Stacker(inMsg);
		}

		protected override Button[] InitializeButtons()
		{
			// The filter file configures these by position, so its three children must follow the
			// order abort, ignore, retry.
			return new Button[]
				{
                       new Button(((XmlMsgStackerError)(ApiMsg)).btnAbortCaption, EVOApiErrorMsg.ErrorResponseOption.abort),
                            new Button(((XmlMsgStackerError)(ApiMsg)).btnIgnoreCaption, EVOApiErrorMsg.ErrorResponseOption.ignore),
                            new Button(((XmlMsgStackerError)(ApiMsg)).btnRetryCaption, EVOApiErrorMsg.ErrorResponseOption.retry)
				};
		}

        protected override void ParsingXmlContent()
        {
            ((XmlMsgStackerError)ApiMsg).ParsingXmlContent();
        }

        protected override XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new XmlMsgStackerError(inMsg);
        }
	}
}

/*
 * Question message for a detect error. It builds an XmlMsgDetectError from received text or wraps
 * one it is given, shows its liquidStatus, and offers seven buttons whose captions come from that
 * object, each bound to a fixed response option.
 */
using EVOApiErrorMsg;
using Garlario.Utilities.Xml;

namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
	/// <summary>
	/// Summary description for Detect.
	/// </summary>
	public class Detect : QuestionMessageBase
	{
		protected override string SchemaName
		{
			get
			{
				return "DetectError.xsd";
			}
		}

		protected override string MsgName
		{
			get
			{
				return XmlMsgType.detectError.ToString();
			}
		}

		public override string DisplayString
		{
			get
			{
				// The cast holds for the text and XmlMsgDetectError constructors; after the
				// receiver-device constructor, ApiMsg is null.
				return ((XmlMsgDetectError)this.ApiMsg).liquidStatus;
			}
		}

		protected override Button[] InitializeButtons()
		{
			// The order matters: QuestionMessageBase matches the filter file's child elements to
			// these buttons by position, so reordering them moves Visible, Type and
			// AutomatedResponses onto other buttons.
			return new Button[]
				{
					new Button(((XmlMsgDetectError)this.ApiMsg).btnAbort, EVOApiErrorMsg.ErrorResponseOption.abort),
					new Button(((XmlMsgDetectError)ApiMsg).btnAspAir, EVOApiErrorMsg.ErrorResponseOption.aspirateAIR),
					new Button(((XmlMsgDetectError)ApiMsg).btnHelp, EVOApiErrorMsg.ErrorResponseOption.help),
					new Button(((XmlMsgDetectError)ApiMsg).btnMoveZMax, EVOApiErrorMsg.ErrorResponseOption.ZMaxPosition),
					new Button(((XmlMsgDetectError)ApiMsg).btnPipetNothing, EVOApiErrorMsg.ErrorResponseOption.pipetNothing),
					new Button(((XmlMsgDetectError)ApiMsg).btnRetry, EVOApiErrorMsg.ErrorResponseOption.detectRetry),
					new Button(((XmlMsgDetectError)ApiMsg).btnMoveZTravel, EVOApiErrorMsg.ErrorResponseOption.travelHeight)
				};
		}

        protected override void ParsingXmlContent()
        {
            ((XmlMsgDetectError)ApiMsg).ParsingXmlContent();
        }

        protected override XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new XmlMsgDetectError(inMsg);
        }

	    public Detect(TargetReceiverDevice receiverDevicetype)
	        : base(receiverDevicetype)
	    {
	    }

	    /// <summary>
	    /// Private; only GetInstance calls it, to build an instance from message text.
	    /// </summary>
	    private Detect(string inMsg)
			:base( inMsg)
		{
		}

        /// <summary>
        /// The QuestionMessageBase constructor for this path builds the buttons and assigns a new
        /// MsgID.
        /// </summary>
        public Detect(XmlMsgDetectError inApiMsg) : base(inApiMsg)
		{
		}

		protected override Message GetInstance(string inMsg)
		{
			return new Detect(inMsg);
		}
	}
}

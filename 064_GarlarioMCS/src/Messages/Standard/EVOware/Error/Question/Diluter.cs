/*
 * Question message for a diluter error. It wraps an XmlMsgDiluterError, shows its diluterError
 * text, and offers three buttons: deactivate, help and initialize, with captions taken from the
 * API object.
 */
using EVOApiErrorMsg;
using Garlario.Utilities.Xml;

namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
	/// <summary>
	/// Summary description for Diluter.
	/// </summary>
	public class Diluter : QuestionMessageBase
	{
			protected override string SchemaName
			{
				get
				{
					return "DiluterError.xsd";
				}
			}

			protected override string MsgName
			{
				get
				{
					return XmlMsgType.diluterError.ToString();
				}
			}

			public override string DisplayString
			{
				get
				{
                    // ApiMsg is null after the receiver-device constructor, so this cast only has
                    // data for the other two constructors.
                    return ((XmlMsgDiluterError)ApiMsg).diluterError;
				}
			}

			protected override Button[] InitializeButtons()
			{
				// The filter configuration is applied to these by position, so the filter file
				// must list its three children in this same order.
				return new Button[]
					{
                        new Button(((XmlMsgDiluterError)(ApiMsg)).btnDeactivate, EVOApiErrorMsg.ErrorResponseOption.deactivate),
                        new Button(((XmlMsgDiluterError)(ApiMsg)).btnHelpCaption, EVOApiErrorMsg.ErrorResponseOption.help),
                        new Button(((XmlMsgDiluterError)(ApiMsg)).btnInitializeCaption, EVOApiErrorMsg.ErrorResponseOption.initialize)
					};
			}

            protected override void ParsingXmlContent()
            {
                ((XmlMsgDiluterError)ApiMsg).ParsingXmlContent();
            }

            protected override XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
            {
                return new XmlMsgDiluterError(inMsg);
            }

            public Diluter(TargetReceiverDevice receiverDevicetype)
                : base(receiverDevicetype)
            {
            }

            /// <summary>
            /// Private; only GetInstance uses it, to parse received text into a new Diluter.
            /// </summary>
            private Diluter(string inMsg)
                : base(inMsg)
            {
            }

            /// <summary>
            /// The base constructor builds the buttons from inApiMsg and assigns a fresh MsgID.
            /// </summary>
            public Diluter(XmlMsgDiluterError inApiMsg) : base(inApiMsg)
			{
			}
			
			protected override Message GetInstance(string inMsg)
			{
				return new Diluter(inMsg);
			}
	}
}

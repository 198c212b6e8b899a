/*
 * Represents the DiTi-lost question message. Each override ties the shared question-message base
 * to the XmlMsgDiTiLostError type by supplying its schema file, its message name, a parser factory
 * for raw text, three answer buttons and the text to display. Every member that reads ApiMsg casts
 * it to XmlMsgDiTiLostError, so those members depend on the instance wrapping that type.
 */
using System.Windows.Forms;

using Garlario.MCS;

using EVOApiErrorMsg;

namespace Garlario.MCS
{
    namespace Messages.Standard.EVOware.Error.Question
    {
        public class DitiLost : QuestionMessageBase
        {
            public DitiLost(TargetReceiverDevice receiverDevicetype)
                : base(receiverDevicetype)
            {   
            }

            /// <summary>
            /// Private, and reached only through GetInstance, which builds a new message from raw
            /// text.
            /// </summary>
            private DitiLost(string inMsg)
                : base(inMsg)
            {
            }

            public DitiLost(XmlMsgDiTiLostError inApiMsg)
                : base(inApiMsg)
            {
            }

            protected override string SchemaName
            {
                get { return "DitiLostError.xsd"; }
            }

            protected override Button[] InitializeButtons()
            {
                // Each button pairs a caption read from the parsed message with the
                // ErrorResponseOption it answers with: Abort, ContLostDiTiPipetNone and Help.
                Button[] btns = new Button[] { 
                new Button(((XmlMsgDiTiLostError)ApiMsg).btnAbortCaption, ErrorResponseOption.Abort),
                new Button(((XmlMsgDiTiLostError)ApiMsg).btnContLostDiTiPipetNoneCaption, ErrorResponseOption.ContLostDiTiPipetNone),
                new Button(((XmlMsgDiTiLostError)ApiMsg).btnHelpCaption, ErrorResponseOption.Help)};

                return btns;
            }

            protected override void ParsingXmlContent()
            {
                ((XmlMsgDiTiLostError)ApiMsg).ParsingXmlContent();
            }

            protected override XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
            {
                return new XmlMsgDiTiLostError(inMsg);
            }

            protected override string MsgName
            {
                // Yields the enum member's name, "DiTiLostError".
                get { return XmlMsgType.DiTiLostError.ToString(); }
            }

            protected override Message GetInstance(string inMsg)
            {
                return new DitiLost(inMsg);
            }

            public override string DisplayString
            {
                get
                {
                    return ((XmlMsgDiTiLostError)ApiMsg).DiTiStatus;
                }

            }
        }
    }

}

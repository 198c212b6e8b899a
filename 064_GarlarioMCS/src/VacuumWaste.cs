/*
 * Represents the vacuum-waste question message. It gives the question-message base the
 * XmlMsgVacuumWasteError schema, the message name, raw-text factories, an Abort and Ignore button
 * pair, and the error prompt as display text. Members reading ApiMsg cast it to
 * XmlMsgVacuumWasteError, so they rely on the instance wrapping that type.
 */
using System.Windows.Forms;

using Garlario.MCS;

using EVOApiErrorMsg;

namespace Garlario.MCS
{
    namespace Messages.Standard.EVOware.Error.Question
    {
        public class VacuumWaste : QuestionMessageBase
        {
            #region Override properties implementation
            protected override string SchemaName
            {
                get { return "VacuumWasteError.xsd"; }
            }

            protected override string MsgName
            {
                get { return XmlMsgType.VacuumWasteError.ToString(); }
            }

            public override string DisplayString
            {
                get
                {
                    return ((XmlMsgVacuumWasteError)ApiMsg).errorPrompt;
                }

            }
            #endregion

            #region Constructors
            public VacuumWaste(TargetReceiverDevice receiverDevicetype)
                : base(receiverDevicetype)
            {
            }

            /// <summary>
            /// Private; GetInstance uses it to build a new message from raw text.
            /// </summary>
            private VacuumWaste(string inMsg)
                : base(inMsg)
            {
            }

            public VacuumWaste(XmlMsgVacuumWasteError inApiMsg)
                : base(inApiMsg)
            {
            }
            #endregion

            protected override Message GetInstance(string inMsg)
            {
                return new VacuumWaste(inMsg);
            }

            protected override Button[] InitializeButtons()
            {
                // Offers only two choices, with no Retry or Help option; each caption is read from
                // the parsed message.
                Button[] btns = new Button[] {
                new Button(((XmlMsgVacuumWasteError)ApiMsg).btnAbortCaption, ErrorResponseOption.Abort),
                new Button(((XmlMsgVacuumWasteError)ApiMsg).btnIgnoreCaption, ErrorResponseOption.Ignore)};

                return btns;
            }

            protected override void ParsingXmlContent()
            {
                ((XmlMsgVacuumWasteError)ApiMsg).ParsingXmlContent();
            }

            /// <summary>
            /// Creates the parser object for raw text; ParsingXmlContent delegates to that same
            /// type through ApiMsg.
            /// </summary>
            protected override XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
            {
                return new XmlMsgVacuumWasteError(inMsg);
            }

        }
    }

}

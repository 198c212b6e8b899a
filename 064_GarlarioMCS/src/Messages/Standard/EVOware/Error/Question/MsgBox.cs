/*
 * Question message for a generic message box. Its buttons come from up to three captions in an
 * XmlMsgMessageBox. Filter settings are looked up by a code cut from the trimmed prompt, not by
 * type, so different prompts can get different button rules.
 */
using System;
using EVOApiErrorMsg;
using Garlario.Utilities.Xml;

namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
	/// <summary>
	/// Summary description for MsgBox.
	/// </summary>
	public class MsgBox : QuestionMessageBase
	{
		#region Constants

		/// <summary>
		/// The maximum number of characters of the trimmed prompt used as the filter lookup code.
		/// </summary>
		private const int ERRORCODE_LENGTH = 15;

		/// <summary>
		/// Stays empty until SetErrorCode runs; the receiver-device constructor never sets it.
		/// </summary>
		private string _errorCode = string.Empty;
	    #endregion

        public MsgBox(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype)
        {
        }

        private MsgBox(string inMsg)
            : base(inMsg)
        {
            // This runs after the base constructor has already built the buttons, but that is
            // early enough, because ButtonsXpathExpression is read only later, from Buttons.
            SetErrorCode();
        }

		public MsgBox(XmlMsgMessageBox inApiMsg) : base(inApiMsg)
		{
			SetErrorCode();
		}

		private void SetErrorCode()
		{
			// Shorter prompts are kept whole; longer ones are cut. For example, "  Tip not fetched
			// properly  " trims to 24 characters and becomes "Tip not fetched" (15). A prompt of
			// exactly 15 characters comes out unchanged either way.
			string tempErrorCode =((XmlMsgMessageBox)ApiMsg).errorPrompt.Trim();
			if(tempErrorCode.Length < ERRORCODE_LENGTH)
				_errorCode = tempErrorCode;
			else
				_errorCode = tempErrorCode.Substring(0,ERRORCODE_LENGTH);
		}

		private static string ToXPathLiteral(string value)
		{
			// XPath 1.0 literals cannot escape quotes. A value with no apostrophe is wrapped in
			// '...'; one with no double quote is wrapped in "..."; otherwise it is split at each
			// apostrophe, for example a'b"c becomes concat('a',"'",'b"c').
			if (!value.Contains("'"))
				return "'" + value + "'";
			if (!value.Contains("\""))
				return "\"" + value + "\"";
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		protected override Message GetInstance(string inMsg)
		{
			return new MsgBox(inMsg);
		}

		protected override string SchemaName
		{
			get
			{
				return "MessageBox.xsd";
			}
		}

		protected override string MsgName
		{
			get
			{
				return XmlMsgType.messageBox.ToString();
			}
		}


		public override string DisplayString
		{
			get
			{
                return ((XmlMsgMessageBox)ApiMsg).errorPrompt;
			}
	}

		/// <summary>
		/// The filter is looked up, and cached, per message code, not per type.
		/// </summary>
		protected override string ButtonsXpathExpression
		{
			get
			{
				// Selects the children of the Buttons element under the MessageBox entry whose
				// Code child equals this instance's code.
				return "EvowareApiMessageFilter/MessageBox[Code=" + ToXPathLiteral(_errorCode) + "]/Buttons/*";
			}
		}

		protected override Button[] InitializeButtons()
		{
            // An empty first caption gives a single OK button. Otherwise buttons are made from the
            // captions up to the first empty one, and each response option comes from matching its
            // label, so "&Retry" maps to retry.
            if (((XmlMsgMessageBox)ApiMsg).btnOneCaption == string.Empty)
            {
                return new Button[] { new Button("OK", EVOApiErrorMsg.ErrorResponseOption.ok) };
            }
            else if (((XmlMsgMessageBox)ApiMsg).btnTwoCaption == string.Empty)
            {
                return new Button[] { new Button(((XmlMsgMessageBox)(ApiMsg)).btnOneCaption) };
            }
            else if (((XmlMsgMessageBox)ApiMsg).btnThreeCaption == string.Empty)
            {
                return new Button[] { new Button(((XmlMsgMessageBox)(ApiMsg)).btnOneCaption),
                                      new Button(((XmlMsgMessageBox)(ApiMsg)).btnTwoCaption)        };
            }
            else
            {
                return new Button[] { new Button(((XmlMsgMessageBox)(ApiMsg)).btnOneCaption),
                                      new Button(((XmlMsgMessageBox)(ApiMsg)).btnTwoCaption),
                                      new Button(((XmlMsgMessageBox)(ApiMsg)).btnThreeCaption) };
            }

        }

        protected override void ParsingXmlContent()
        {
            ((XmlMsgMessageBox)ApiMsg).ParsingXmlContent();
        }

        protected override XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            return new XmlMsgMessageBox(inMsg);
        }
    }
}

/*
 * Wraps an EVOApiErrorMsg message object (XmlMsgBase) in the framework's Message type so that
 * EVOware error dialogs can be received and sent. There are three ways to build one. The
 * receiver-device constructor sets only the target device name and attaches no API message. The
 * XmlMsgBase constructor takes a ready message object. The string constructor passes the raw text
 * to Message and then asks the subclass to build and parse its typed API object. ToXml copies the
 * API message's XML children into the outgoing data element and drops its own Header, because the
 * answer carries its own Header.
 */
#region Using

using System;
using System.Xml;
using EVOApiErrorMsg;
using Garlario.Utilities.Xml;

#endregion

namespace Garlario.MCS.Messages.Standard.EVOware.Error
{
	/// <summary>
	/// Summary description for ErrorMessageBase.
	/// </summary>
	public abstract class ErrorMessageBase : Message
	{

        /// <summary>
        /// Selects which device name MsgReceiverDevicename reports; each member maps to one of the
        /// three constants below.
        /// </summary>
        public enum TargetReceiverDevice
        {
            Unspecified,

            TraditionalEvoApi,
            EvoUi
        }

        #region Constants

        /// <summary>
        /// Unspecified maps to the empty string, which is also the initial value of
        /// _msgReceiverDevicename.
        /// </summary>
        public const string TRADITIONAL_RECEIVERDEVICENAME = "EVOApi";
        public const string EVO_UI_RECEIVERDEVICENAME = "EVO_UI";
        public const string UNSPECIFIED_RECEIVERDEVICENAME = "";

        #endregion

        #region Members

        /// <summary>
        /// Stays null when the instance was built from a receiver device type alone; only the other
        /// two constructors set it.
        /// </summary>
        private XmlMsgBase _apiMsg = null;
        /// <summary>
        /// The other two constructors leave this at its default, Unspecified (value 0), so the name
        /// stays "", which matches that member.
        /// </summary>
        private TargetReceiverDevice _receiverDevicetype;
	    private string _msgReceiverDevicename = "";

	    #endregion

		#region Constructor

        /// <summary>
        /// Attaches no API message, so ApiMsg stays null for such an instance.
        /// </summary>
        protected ErrorMessageBase(TargetReceiverDevice receiverDevicetype)
        {
            _receiverDevicetype = receiverDevicetype;
            SetMsgReceiverDevicename();
        }

	    /// <summary>
	    /// The default branch throws ArgumentOutOfRangeException only for cast values outside the
	    /// enum, such as (TargetReceiverDevice)5.
	    /// </summary>
	    private void SetMsgReceiverDevicename()
	    {
	        switch (_receiverDevicetype)
	        {
	            case TargetReceiverDevice.Unspecified:
                    _msgReceiverDevicename = UNSPECIFIED_RECEIVERDEVICENAME;
	                break;

	            case TargetReceiverDevice.EvoUi:

	                _msgReceiverDevicename = EVO_UI_RECEIVERDEVICENAME;
	                break;

	            case TargetReceiverDevice.TraditionalEvoApi:

	                _msgReceiverDevicename = TRADITIONAL_RECEIVERDEVICENAME;
	                break;

	            default:
	                throw new ArgumentOutOfRangeException($"Parameter 'receiverDevicetype' value {_receiverDevicetype.ToString()} is NOT handled in code!");
	        }
	    }

        /// <summary>
        /// The device type is not touched here, so it stays Unspecified and the name stays "".
        /// </summary>
        protected ErrorMessageBase(XmlMsgBase inApiMsg)
        {
          _apiMsg = inApiMsg;
        }

        /// <summary>
        /// Message gets the raw text first. Then two subclass overrides run:
        /// GetEVOApiErrorMsgInstance builds the typed API object from the same text, and
        /// ParsingXmlContent fills its fields. Both are virtual calls made before the subclass
        /// constructor body runs, so these overrides may rely only on inMsg and ApiMsg.
        /// </summary>
        protected ErrorMessageBase(string inMessage)
            : base(inMessage)
        {
            _apiMsg = GetEVOApiErrorMsgInstance(inMessage);
            ParsingXmlContent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type of the receiver device.
        /// </summary>
        /// <value>The type of the receiver device.</value>
        public TargetReceiverDevice ReceiverDevicetype
        {
            get { return _receiverDevicetype; }
            set
            {
                // Recomputing the name on every set keeps the enum and its device name in step.
                _receiverDevicetype = value;
                SetMsgReceiverDevicename();
            }
        }

        #endregion

        #region Implementation of Message

        /// <summary>
        /// Gets a value indicating whether the MsgID is enabled.
        /// </summary>
        /// <value><c>true</c> if the MsgID is enabled; otherwise, <c>false</c>.</value>
        public override bool MsgIDEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the MSG receiver device name.
        /// </summary>
        /// <value>The MSG receiver device name.</value>
	    public override string MsgReceiverDevicename
	    {
	        get
	        {
	            return _msgReceiverDevicename;
	        }
	    }

	    protected XmlMsgBase ApiMsg
        {
            get { return _apiMsg;}
        }

        /// <summary>
        /// The API content is loaded into its own whitespace-preserving XmlDocument. Each remaining
        /// child must then pass through ImportNode, because a node owned by another XmlDocument
        /// cannot be appended directly.
        /// </summary>
        protected override void ToXml(System.Xml.XmlElement dataElement)
        {
	        XmlDocument apiMsgDoc = new XmlDocument {PreserveWhitespace = true};
	        apiMsgDoc.LoadXml(_apiMsg.Content);

            // remove the Header element since this information has already been set
            // in the Header element of our answer
	        if (HeaderNeeded)
	        {
                // Matches only a direct child named Header of the root element; content without
                // one passes through unchanged.
                XmlNode headerNode = apiMsgDoc.DocumentElement.SelectSingleNode("Header");
                if( headerNode != null)
                    apiMsgDoc.DocumentElement.RemoveChild(headerNode);
	        }
	        
	        // ImportNode with deep set to true copies each child with its whole subtree, including
	        // attributes and text.
	        foreach (XmlNode node in apiMsgDoc.DocumentElement.ChildNodes)
                dataElement.AppendChild(dataElement.OwnerDocument.ImportNode(node, true));
        }

        protected override bool HeaderNeeded
        {
            // Always true here, so ToXml always strips the API message's Header.
            get { return true; }
        }

        protected override string GetTimeStringForHeader()
        {
            // Returns a format pattern, not a formatted time: 17 digits made of year 4, month 2,
            // day 2, hour 2, minute 2, second 2 and milliseconds 3.
            string strDateTimeLong = "yyyyMMddHHmmssfff";
            return strDateTimeLong;
        }
        #endregion
        #region Members to implement

        /// <summary>
        /// Gets the EVOApiErrorMsg instance.
        /// </summary>
        /// <param name="inMsg">The in MSG.</param>
        /// <returns></returns>
        protected abstract XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg);

        /// <summary>
        /// Called once, from the string constructor, right after ApiMsg has been set.
        /// </summary>
        protected abstract void ParsingXmlContent();

        #endregion
    }
}

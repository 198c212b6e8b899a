using Garlario.Utilities.Xml;
using EVOApiErrorMsg;

namespace Garlario.MCS.Messages.Standard.EVOware.Error.Answer
{
	/// <summary>
	/// Summary description for Response.
	/// </summary>
	public class Response : ErrorMessageBase
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Response"/> class.
		/// </summary>
		/// <param name="inOption">The in option.</param>
		/// <param name="originMsgGUID">The origin MSG GUID.</param>
		public Response( ErrorResponseOption inOption , string originMsgGUID ) : 
			this( inOption , originMsgGUID , string.Empty )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Response"/> class.
		/// </summary>
		/// <param name="inOption">The in option.</param>
		/// <param name="originMsgGUID">The origin MSG GUID.</param>
		/// <param name="responseInformation">The response information.</param>
		public Response(ErrorResponseOption inOption, string originMsgGUID , string responseInformation)
			:base( new XmlMsgResponse( ErrorControlModes.normal , inOption , responseInformation , originMsgGUID)) 
		{
			// A new GUID is set for every outgoing response; the GUID of the question being
			// answered travels separately as originMsgGUID.
			MsgID = System.Guid.NewGuid().ToString();
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="Response"/> class.
        /// </summary>
        /// <param name="receiverDevicetype">Type of the receiver device.</param>
        public Response(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype)
        {
        }

	    /// <summary>
	    /// Used only by GetInstance when an incoming response string is parsed.
	    /// </summary>
	    private Response(string inMsg)
			:base( inMsg)
		{
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the response information.
		/// </summary>
		/// <value>The response information.</value>
		public string ResponseInformation
		{
			get
			{
                // ApiMsg is null for a Response built from a TargetReceiverDevice alone, so each
                // getter falls back to a default instead of casting.
                if (ApiMsg is XmlMsgResponse)
                {
                    XmlMsgResponse xMsg = (EVOApiErrorMsg.XmlMsgResponse)this.ApiMsg;
                    return xMsg.ResponseInformation;
                }
                return string.Empty;
			}
		}

        /// <summary>
        /// Gets the origin MSG GUID.
        /// </summary>
        /// <value>The origin MSG GUID.</value>
		public string OriginMsgGuid
		{
			get
			{
                if (ApiMsg is XmlMsgResponse)
                {
                    XmlMsgResponse xMsg = (EVOApiErrorMsg.XmlMsgResponse)this.ApiMsg;
                    return xMsg.OriginMsgGUID;
                }
                return string.Empty;
			}
		}
 
		/// <summary>
		/// Gets the option.
		/// </summary>
		/// <value>The option.</value>
		public ErrorResponseOption ErrorOption
		{
			get
			{
                if (ApiMsg is XmlMsgResponse)
                {
                    XmlMsgResponse xMsg = (EVOApiErrorMsg.XmlMsgResponse)this.ApiMsg;
                    return xMsg.errorOption;
                }
                // Returns other when no parsed response is present; callers cannot tell this apart
                // from a real "other" answer.
                return ErrorResponseOption.other;
			}
		}

		#endregion

		#region Overrides to implement
	
        protected override XmlMsgBase GetEVOApiErrorMsgInstance(string inMsg)
        {
            // The second argument is a placeholder; the XmlMsgResponse parsing that runs next sets
            // the value from the message content.
            return new XmlMsgResponse(inMsg, "ThisWillBeOverwrittenInTheNextCall");
        }

        protected override void ParsingXmlContent()
        {
            ((XmlMsgResponse)ApiMsg).ParsingXmlContent();
        }

		public override string MsgGroup
		{
			get
			{
				// Responses go out on their own channel, separate from the question messages.
				return "MsgResponseChannel";
			}
		}

		protected override string MsgName
		{
			get
			{
				return XmlMsgType.response.ToString();
			}
		}

		protected override Message GetInstance(string inMsg)
		{
			return new Response(inMsg);
		}

		protected override string SchemaName
		{
			get
			{
				return "Response.xsd";
			}
		}
		#endregion

	}
}

using System;
using System.IO;
using System.Xml;
using EvoInstrument;
using System.Windows.Forms;
using System.Globalization;

namespace EvoInstrument
{
	/// <summary>
	/// All the classes in this project communicate via XML messages. Messages for the robot have a variable format
	/// on all other messages are defined here.
	/// </summary>

    #region class XmlMsgBase
    /// <summary>
    /// common base class for all XmlMessages.
    /// 
    /// </summary>
    public class XmlMsgBase
    {
        protected string XmlContent;
        protected string XmlDocType;
        protected bool   Valid;

        protected static System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo( "en-US", false );

        /// <summary>
        /// in case of an error, the type of error is stored here. At first it will be ERROR_NONE
        /// </summary>
        protected MsgErrorType	msgError;

        public XmlMsgBase(string pContent)
        {
            XmlContent = pContent;
            XmlDocType = "";
            Valid = false;
        }

        public XmlMsgBase()
        {
            XmlContent = "";
            XmlDocType = "";
            Valid = false;
        }

        public string Content
        {
            get
            {
                return XmlContent;
            }
            set
            {
                XmlContent = value;
            }
        }

        public string DocType
        {
            get
            {
                return XmlDocType;
            }
        }

        public bool IsValid
        {
            get
            {
                return Valid;
            }
        }

        public MsgErrorType MsgError
        {
            get { return msgError; }
            set { msgError = value; }
        }

        public virtual void Parse()
        {
        }

        /// <summary>
        /// Retrieve the string value of an element in the xml stream..
        /// </summary>
        /// <param name="ElementTag">Tag to find.</param>
        /// <param name="Value">String value of the element.</param>
        /// <exception cref="XmlElementNotFound">Element specified ElementTag not found.</exception>
        /// <exception cref="EvoDriverException">Fatal error.</exception>
        protected void GetElement( string ElementTag, ref string Value )
        {
            // Cleared first so a caller never keeps a stale value when an exception is thrown.
            Value = "";
            try
            {
                bool FoundElement = false;
                StringReader sr = new StringReader( XmlContent );
                XmlTextReader reader = new XmlTextReader( sr );
                // No resolver, so a DTD or external entity named in the message is never fetched.
                reader.XmlResolver = null;
                while ( reader.Read() )	// search for element tag
                {
                    reader.MoveToContent();
                    // Only the first text node after the matching start tag is taken; later text
                    // in the same element is ignored.
                    if( reader.NodeType == XmlNodeType.Text )
                    {
                        if( FoundElement )
                        {
                            if( reader.HasValue )
                            {
                                Value = reader.Value;	// found {ElementTag}
                            }
                            else
                            {
                                Value = "";
                            }
                            return;
                        }
                    }
                    if( reader.NodeType ==  XmlNodeType.Element )
                    {
                        if( reader.Name == ElementTag )
                        {
                            // A second ElementTag before any text keeps the search going; the
                            // first text after it wins.
                            FoundElement = true;
                        }
                        else
                        {
                            // not ElementTag
                            if( FoundElement )
                                return;
                        }
                    }
                }
                if( ! FoundElement )
                    throw new XmlElementNotFound( "(1) Element " + ElementTag + " is not found" );
            }
            catch (XmlElementNotFound ex)
            {
                // Rethrown on its own so the catch-all below does not wrap a missing element as a
                // fatal driver error.
                throw new XmlElementNotFound( ex.Message );
            }
            catch (Exception ex)
            {
                throw new EvoDriverException( "(2) GetElement() failed", ex );
            }
        }


        /// <summary>
        /// Retrieve the value of an element in the xml stream..
        /// </summary>
        /// <param name="ElementTag">Tag to find.</param>
        /// <param name="iValue">Value of the element.</param>
        protected void GetElement( string ElementTag, ref long iValue )
        {
            string value = "";
            GetElement( ElementTag, ref value );
            try
            {
                // Parsed with the current thread culture, unlike SPoint, which uses the fixed
                // en-US culture.
                iValue = long.Parse( value );
            }
            catch(Exception e)
            {
                throw new XmlMsgParseException( "Wrong long format: " + value, e );
            }
        }
        /// <summary>
        /// Retrieve the value of an element in the xml stream..
        /// </summary>
        /// <param name="ElementTag">Tag to find.</param>
        /// <param name="iValue">Value of the element.</param>
        protected void GetElement( string ElementTag, ref double iValue )
        {
            string value = "";
            GetElement( ElementTag, ref value );
            try
            {
                // Parsed with the fixed en-US culture, so the decimal point is always '.'.
                iValue = double.Parse( value, culture );
            }
            catch(Exception e)
            {
                throw new XmlMsgParseException( "Wrong double format: " + value, e );
            }
        }
        
        /// <summary>
        /// Retrieve the value of an element in the xml stream..
        /// </summary>
        /// <param name="ElementTag">Tag to find.</param>
        /// <param name="iValue">Value of the element.</param>
        protected void GetElement( string ElementTag, ref int iValue )
        {
            string value = "";
            GetElement( ElementTag, ref value );
            try
            {
                iValue = int.Parse( value );
            }
            catch(Exception e)
            {
                throw new XmlMsgParseException( "Wrong int format: " + value, e );
            }
        }
        protected void GetElement( string ElementTag, ref FBState iValue )
        {
            int value = 0;
            this.GetElement( ElementTag, ref value );
            try
            {
                // An enum cast never throws, so an undefined number passes through as an FBState
                // value without a check.
                iValue = (FBState)value;
            }
            catch( Exception e )
            {
                throw new XmlMsgParseException( "Invalid error state: " + value, e );
            }
        }

        /// <summary>
        /// Retrieve the bool value of an element in the xml stream. 0 means false, 1 means true.
        /// </summary>
        /// <param name="ElementTag">Tag to find.</param>
        /// <param name="bValue">Value of the element.</param>
        /// <exception cref="XmlMsgParseException">Xml string is corrupt or element doesn't exixt.</exception>
        protected void GetElement( string ElementTag, ref bool bValue )
        {
            // Only 0 or 1 are accepted; any other integer, such as 2 or -1, throws.
            int value = -1;  // illegal value
            GetElement( ElementTag, ref value );
            if ( value == 0 )
                bValue = false;
            else { if ( value == 1 )
                       bValue = true;
                   else
                       throw new XmlMsgParseException( "Element " + ElementTag + " has wrong bool value" );
                 }
        }

        /// <summary>
        /// Retrieve the value of an element in the xml stream. The value will be converted into an ErrorState value.
        /// </summary>
        /// <param name="ElementTag">Tag to find.</param>
        /// <param name="iValue">Value of the element.</param>
        /// <exception cref="XmlMsgParseException">Xml string is corrupt or element doesn't exixt.</exception>
        protected void GetElement( string ElementTag, ref ErrorState iValue )
        {
            int value = 0;
            this.GetElement( ElementTag, ref value );
            try
            {
                // An enum cast never throws, so an undefined number is kept as an ErrorState
                // value.
                iValue = (ErrorState)value;
            }
            catch( Exception e )
            {
                throw new XmlMsgParseException( "Invalid error state: " + value, e );
            }
        }

        /// <summary>
        /// Retrieve the value of an element in the xml stream. The value will be converted into a 3D point.
        /// </summary>
        /// <param name="ElementTag">Tag to find.</param>
        /// <param name="Position">Value of the element as a point.</param>
        /// <exception cref="XmlMsgParseException">Xml string is corrupt or element doesn't exixt.</exception>
        protected void GetElement( string ElementTag, ref SPoint Position )
        {
            string value = "";
            GetElement( ElementTag, ref value );
            // Expects exactly three comma-separated floats, e.g. "1.5,-2,30" gives x=1.5, y=-2,
            // z=30. Because the separator is a comma, the en-US culture is required so the decimal
            // point is '.'.
            string[] pos = value.Split(',');
            if( pos.Length == 3 )
            {
                Position.x = float.Parse( pos[0], culture );
                Position.y = float.Parse( pos[1], culture );
                Position.z = float.Parse( pos[2], culture );
            }
            else
                throw new XmlMsgParseException( "Invalid position string: " + value );
        }

        /// <summary>
        /// Creates a DateTime from a string, that was created with BaseReply.DateTimeString()
        /// </summary>
        /// <param name="DateTimeString">format: yyyyMMddHHmmssfff</param>
        /// <returns></returns>
        protected DateTime ReadDateTime( string  DateTimeString )
        {
            DateTime		dateTime;
            int year, month, day, hour, min, sec, ms;
            try
            {
                // Fixed positions, e.g. "20240131235959123" gives 2024-01-31 23:59:59.123. A
                // string shorter than 14 characters throws and is reported as a wrong date format.
                year = int.Parse( DateTimeString.Substring(0,4) );
                month = int.Parse( DateTimeString.Substring(4,2) );
                day = int.Parse( DateTimeString.Substring(6,2) );
                hour = int.Parse( DateTimeString.Substring(8,2) );
                min = int.Parse( DateTimeString.Substring(10,2) );
                sec = int.Parse( DateTimeString.Substring(12,2) );
                // Takes all the rest of the string, so any digits beyond the three millisecond
                // places go into one number; a value above 999 is rejected by DateTime.
                ms = int.Parse( DateTimeString.Substring(14) );
                dateTime = new DateTime( year, month, day, hour, min, sec, ms );
            }
            catch(Exception e)
            {
                throw new XmlMsgParseException( "Wrong date format: " + DateTimeString, e );
            }
            return dateTime;
        }

        /// <summary>
        /// Creates a string of the DateTime arguement in gthe format yyyyMMddHHmmssfff
        /// </summary>
        /// <returns>String of the actual date time.</returns>
        public static string DateTimeString( System.DateTime time )
        {
            // No culture is given, so the current one supplies the digits; the order matches what
            // ReadDateTime expects.
            return time.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// Creates a string of the actual date time in gthe format yyyyMMddHHmmssfff
        /// </summary>
        /// <returns>String of the actual date time.</returns>
        public static string DateTimeString()
        {
            // Local time; the string carries no time zone.
            return DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// Writes one Header element holding the computer name and the current time. Device is left
        /// out when pDevice is empty; a null pDevice throws.
        /// </summary>
        public static void  CreateHeader( XmlTextWriter pWriter, string pDevice )
        {
            pWriter.WriteStartElement( "Header" );
            pWriter.WriteElementString( "System", SystemInformation.ComputerName );
            pWriter.WriteElementString( "Time", DateTimeString() );

            if( pDevice.Length > 0 )
                pWriter.WriteElementString( "Device", pDevice );

            pWriter.WriteEndElement();
        }


		public static void ConvertStringToParameterString( ref string Text )
		{
			if( Text != null )
			{
				// '§' must be escaped first, otherwise the '§' in the codes added below would be
				// escaped again. Commas are never encoded here, although the reverse direction
				// turns §1 into a comma.
				Text = Text.Replace( "§", "§0");
				Text = Text.Replace( "(", "§2");
				Text = Text.Replace( ")", "§3");
				Text = Text.Replace( "#", "§4");
				Text = Text.Replace( "\n", "§5");
			}
		}

		public static string ConvertStringToParameterString( string Text )
		{
			string result = Text;
			ConvertStringToParameterString( ref result );
			return result;
		}

        /// <summary>
        /// Replaces all §nn words by normal charaters.
        /// The replacements are:
        ///     §1 -> ,
        ///     §2 -> (
        ///     §3 -> )
        ///     §4 -> #
        ///     §5 -> \n
        ///     §0 -> §
        /// </summary>
        /// <param name="ParamterString">String with §nn words. This string will be converted.</param>
		public static void ConvertParameterStringToString( ref string ParamterString )
		{
			if( ParamterString != null )
			{
				// "§0" is turned back last so a literal "§" followed by a digit, first stored as
				// "§02", is not taken for a code: "§02" becomes "§2" only at the end.
				ParamterString = ParamterString.Replace("§1", ",");
				ParamterString = ParamterString.Replace("§2", "(");
				ParamterString = ParamterString.Replace("§3", ")");
				ParamterString = ParamterString.Replace("§4", "#");
				ParamterString = ParamterString.Replace("§5", "\n");
				ParamterString = ParamterString.Replace("§0", "§");
			}
		}

		public static string ConvertParameterStringToString( string ParamterString )
		{
			string result = ParamterString;
			ConvertParameterStringToString( ref result );
			return result;
		}
    }
    #endregion class XmlMsgBase

	#region XmlMessageBase
	public class XmlMsgResult : XmlMsgBase
	{
		/// <summary>
		/// -1 marks a result made by the default constructor.
		/// </summary>
		protected	long	m_MsgId;
		protected	string	m_Sender;

        public XmlMsgResult( long	pMsgId, string pSender, string pContent ) : base( pContent )
        {
            m_MsgId		= pMsgId;
            m_Sender	= pSender;
        }

        public XmlMsgResult() : base()
        {
            m_MsgId = -1;
            m_Sender = "";
        }

        public long MsgId
        {
            get { return m_MsgId; }
        }

        public string Sender
        {
            get { return m_Sender; }
        }
    }
	#endregion
	#region Toolbase
	public class XmlMsgToolBase : XmlMsgBase
	{
        /// <summary>
        /// These fields keep their defaults here; Duration -1 means none was set.
        /// </summary>
        protected string Robot = "";
        protected string Object = "";
        protected long Duration = -1;

        public XmlMsgToolBase( string pContent ) : base( pContent ) {}

        public XmlMsgToolBase() : base(){}

        public string GetRobot()
        {
            return this.Robot;
        }

        public string GetObject()
        {
            return this.Object;
        }

        public long GetDuration()
        {
            return this.Duration;
        }
	}
	#endregion
	#region unkown msg
	/// <summary>
	/// Xml message for XmlUnknownMessage
	/// </summary>
	public class XmlMsgUnknown : XmlMsgBase
	{
		protected long MsgID;

		/// <summary>
		/// Builds an outgoing message whose content is ready at once.
		/// </summary>
		public XmlMsgUnknown( long id )
		{
			MsgID = id;
			CreateXMLContent();
		}

		/// <summary>
		/// For received text; Valid stays false until Parse succeeds.
		/// </summary>
		public XmlMsgUnknown( string pContent ) : base( pContent )
		{
			XmlDocType = "UnknownMessage";
		}
        
		/// <summary>
		/// Creates the xml message.
		/// </summary>
		public void CreateXMLContent()
		{
			Valid = false;
			XmlDocType = "UnknownMessage";
			StringWriter		strWriter = new StringWriter();
			XmlTextWriter	    xmlWriter = new XmlTextWriter( strWriter );
			xmlWriter.Formatting = Formatting.Indented;

			xmlWriter.WriteStartElement( XmlDocType );
			xmlWriter.WriteElementString( "MsgID", MsgID.ToString() );
			xmlWriter.WriteEndElement();

			xmlWriter.Close();
			XmlContent = strWriter.ToString();
			this.Valid = true;
		}
    
		/// <summary>
		/// Parse() analyzes an xml string with unknown message
		/// </summary>
		public override void Parse()
		{
			string value = "";
			Valid  = false;
			// Only checks that the root tag exists; its text is discarded.
			GetElement( "UnknownMessage", ref value );
			// Throws if MsgID is missing or is not a long, which leaves Valid false.
			GetElement( "MsgID", ref MsgID );
			Valid = true;
		}

		/// <summary>
		/// getter for msgID
		/// </summary>
		public long GetMsgID()
		{
			return MsgID;
		}
	}

	#endregion

	#region InvalidMsg
	/// <summary>
	/// Xml message for XmlInvalidMessage
	/// </summary>
	public class XmlMsgInvalid : XmlMsgBase
	{
		protected long MsgID;

		public XmlMsgInvalid( long id )
		{
			MsgID = id;
			CreateXMLContent();
		}

		public XmlMsgInvalid( string pContent ) : base( pContent )
		{
			XmlDocType = "InvalidMessage";
		}
        
		/// <summary>
		/// Creates the xml message.
		/// </summary>
		public void CreateXMLContent()
		{
			Valid = false;
			XmlDocType = "InvalidMessage";
			StringWriter		strWriter = new StringWriter();
			XmlTextWriter	    xmlWriter = new XmlTextWriter( strWriter );
			xmlWriter.Formatting = Formatting.Indented;

			xmlWriter.WriteStartElement( XmlDocType );
			xmlWriter.WriteElementString( "MsgID", MsgID.ToString() );
			xmlWriter.WriteEndElement();

			xmlWriter.Close();
			XmlContent = strWriter.ToString();
			this.Valid = true;
		}
    
		/// <summary>
		/// Parse() analyzes an xml string with invalid message
		/// </summary>
		public override void Parse()
		{
			string value = "";
			Valid  = false;
			// Checks that the root tag exists; a missing tag throws before Valid is set.
			GetElement( "InvalidMessage", ref value );
			GetElement( "MsgID", ref MsgID );
			Valid = true;
		}

		/// <summary>
		/// getter for msgID
		/// </summary>
		public long GetMsgID()
		{
			return MsgID;
		}
	}
    #endregion
  
	#region startmessages
	public class XmlMsgStarted: XmlMsgBase
	{
		public XmlMsgStarted()
		{
			XmlDocType = "Started";
			// Fixed content, so the message is valid without calling Parse.
			XmlContent = "<Started></Started>";
			Valid = true;
		}

		public XmlMsgStarted( string pContent ) : base( pContent )
		{
			XmlDocType = "Started";
		}

		public override void Parse()
		{
			string value = "";
			Valid = false;
			GetElement( "Started", ref value );
			this.Valid = true;
		}
	}
	#endregion
	#region XmlMsgEnd
	public class XmlMsgClosing : XmlMsgBase
	{
		public XmlMsgClosing()
		{
			XmlDocType = "Closing";
			XmlContent = "<Closing></Closing>";
			Valid = true;
		}

		/// <summary>
		/// Unlike the other parsing constructors, this one leaves DocType empty.
		/// </summary>
		public XmlMsgClosing( string pContent ) : base( pContent ) {}

		public override void Parse()
		{
			string value = "";
			Valid = false;
			// Valid becomes true only when the root tag is present.
			GetElement( "Closing", ref value );
			this.Valid = true;
		}
	}
    #endregion
}

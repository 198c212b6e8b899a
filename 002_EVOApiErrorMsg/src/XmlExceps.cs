using System;
using System.Runtime.InteropServices;

namespace EVOApiErrorMsg
{
	/// <summary>
	/// Summary description for EvoDriverException.
	/// EvoDriverExceptions are exceptions relating specifically to problems found while trying
	/// to use the EVO 5000 driver library (mcslib).
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)] 
	public class EvoDriverException : ApplicationException
	{
		/// <summary>
		/// Constructor (takes message string as argument)
		/// </summary>
		/// <param name="msg">The message associated with the exception</param>
		public EvoDriverException(string msg) : base(msg)
		{}

		/// <summary>
		/// Constructor (takes message string and innerexception as arguments)
		/// </summary>
		/// <param name="msg">The message associated with the exception</param>
		/// <param name="innerException">The exception that caused the current exception</param>
		public EvoDriverException(string msg, System.Exception innerException) : base(msg, innerException)
		{}
	}

	/// <summary>
	/// Summary description for XmlMsgParseException.
	/// XmlMsgParseExceptions represent exceptions thrown as a result of trying to navigate through
	/// an XML message formatted according the MCSLib API error message specificiations.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)] 
	public class XmlMsgParseException : EvoDriverException
	{
		/// <summary>
		/// Constructor (takes message string as argument)
		/// </summary>
		/// <param name="msg">The message associated with the exception</param>
		public XmlMsgParseException(string msg) : base(msg)
		{}

		/// <summary>
		/// Constructor (takes message string and innerexception as arguments)
		/// </summary>
		/// <param name="msg">The message associated with the exception</param>
		/// <param name="innerException">The exception that caused the current exception</param>
		public XmlMsgParseException(string msg, System.Exception innerException) : base(msg, innerException)
		{}
	}

	/// <summary>
	/// Summary description for XmlElementNotFound.
	/// XmlElementNotFound exceptions indicate that a required XML element was not present in
	/// the document.  This is a subclass of XmlMsgParseException in that it indicates a parse 
	/// error in that an element is missing or that an element or subelement could not be found
	/// in an XML message formatted according the MCSLib API error message specificiations.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)] 
	public class XmlElementNotFound : XmlMsgParseException
	{
		/// <summary>
		/// Constructor (takes message string as argument)
		/// </summary>
		/// <param name="msg">The message associated with the exception</param>
		public XmlElementNotFound(string msg) : base(msg)
		{}

		/// <summary>
		/// Constructor (takes message string and innerexception as arguments)
		/// </summary>
		/// <param name="msg">The message associated with the exception</param>
		/// <param name="innerException">The exception that caused the current exception</param>
		public XmlElementNotFound(string msg, System.Exception innerException) : base(msg, innerException)
		{}
	}
}

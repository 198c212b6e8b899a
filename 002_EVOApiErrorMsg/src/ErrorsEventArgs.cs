using System;
using System.Runtime.InteropServices;

namespace EVOApiErrorMsg
{
	/// <summary>
	/// 
	/// Class:    ErrorsEventArgs
	/// Project:  EVOApiErrorMsg
	///
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), 
	 GuidAttribute("54B977A5-C9E1-433b-BF80-E87CF8F97F0C")]
	public class ErrorsEventArgs :  EventArgs, IErrorsEventArg
	{
        /// <summary>
        /// Holds the text passed to the constructor; the setter can replace it later, so listeners
        /// may see a value changed after the event fired.
        /// </summary>
        private string m_sMessage;

        /// <summary>
        /// Costructor of ErrorsEventArgs
        /// </summary>
        /// <param name="sMessage">Errors message</param>
        public ErrorsEventArgs(string sMessage)
        {
            // Stored as given; a null message is kept as null rather than replaced by an empty
            // string.
            m_sMessage = sMessage;
        }

        /// <summary>
        /// Interface function, returns errors message.
        /// </summary>
        public string errorMessage
        {
            get { return m_sMessage; }
            set { m_sMessage = value; }
        }
	}
}

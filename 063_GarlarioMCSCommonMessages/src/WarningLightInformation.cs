using System;
using System.Xml;

using Garlario.MCS.Messages.Standard;

namespace Garlario.MCS.CommonMessages
{
	/// <summary>
	/// Describes the WarningLightInformation message.
	/// </summary>
	public sealed class WarningLightInformation : Message
	{
	/// <summary>
	/// Values are written by name, for example "GREEN_STEADY", not by number.
	/// </summary>
	public enum LightStatus
		{
			UNKNOWN = 0,
			OFF = 1,
            GREEN_STEADY = 2,
            GREEN_FLASHING = 3,
			RED_FLASHING = 4
		}
		#region fields and properties

		public const string XMLTAG_STATUS = "Status";

		private LightStatus _status;

		public LightStatus Status
		{
			get { return _status; }
			set { _status = value; }
		}

		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the WarningLightInformation class.
		/// </summary>
		public WarningLightInformation()
		{

		}

		/// <summary>
		/// Initializes a new instance of the WarningLightInformation class from a 
		/// given inMsg string.
		/// </summary>
		/// <param name="inMsg">
		/// The message as string from which the instance is initialized.
		/// </param>
		/// <exception cref="System.Xml.XmlException">
		/// Thrown when inMsg does not specify a valid XML document.
		/// </exception>
		public WarningLightInformation(string inMsg) : base(inMsg)
		{
			if (this.Valid)
			{
				// write status from XML to data member
				XmlElement element = (XmlElement)this.XmlRootElement.SelectSingleNode(WarningLightInformation.XMLTAG_STATUS);
				// Enum.Parse is case-sensitive and accepts a name or a numeric string. An unknown
				// name throws ArgumentException, and a number outside the listed values is
				// accepted as is.
				Status= (LightStatus)Enum.Parse(typeof(LightStatus), element.InnerText);
			}
		} // WarningLightInformation (1)

	        /// <summary>
		/// Initializes a new instance of the WarningLightInformation class.
		/// </summary>
		/// <param name="status">
		/// Status of WarningLight
		/// </param>
		public WarningLightInformation(LightStatus status)
		{
			_status = status;
		} // WarningLightInformation (LightStatus)

		#endregion
		#region methods

		/// <summary>
		/// Gets a new instance of this message.
		/// </summary>
		/// <param name="inMsg">
		/// The message as a string.
		/// </param>
		protected override Message GetInstance(string inMsg)
		{
			return new WarningLightInformation(inMsg);
		} // GetInstance (1)

		#endregion

		#region overrides

		protected override string SchemaName
		{
			get { return "WarningLightInformation.xsd"; }
		}
		#endregion

		#region Overridables

		/// <summary>
		/// Returns the name of this message.
		/// </summary>
		protected override string MsgName
		{
			get { return "WarningLightInformation"; }
		} // MsgName

		/// <summary>
		/// Serializes the message data.
		/// </summary>
		/// <param name="parent">
		/// The parent XML element to which the data elements are to attach.
		/// </param>
		protected override void ToXml(XmlElement parent)
		{
			XmlDocument doc = parent.OwnerDocument;
			XmlElement statusElement = doc.CreateElement(WarningLightInformation.XMLTAG_STATUS);
			// Writes the enum name, which the string constructor parses back.
			statusElement.InnerText = _status.ToString();
			parent.AppendChild(statusElement);		
		} // ToXml (1)
		#endregion

	} // WarningLightInformation
} // Garlario.MCS.CommonMessages

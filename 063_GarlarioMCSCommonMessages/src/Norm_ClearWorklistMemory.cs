using System.Xml;

using Garlario.MCS.Messages.Standard;

namespace Garlario.MCS.CommonMessages
{
    /// <summary>
    /// Describes the Norm_ClearWorklistMemory message.
    /// </summary>
    public sealed class Norm_ClearWorklistMemory : Message
    {
        /// <summary>
        /// Constructs a message object with default values.
        /// </summary>
        public Norm_ClearWorklistMemory() { }

        /// <summary>
        /// Gets a new instance of this message.
        /// </summary>
        /// <param name="inMsg">
        /// The message as a string.
        /// </param>
        protected override Message GetInstance(string inMsg)
        {
            // The message has no payload, so the incoming text is ignored and a fresh default
            // instance is returned.
            return new Norm_ClearWorklistMemory();
        } // GetInstance (1)

        /// <summary>
        /// Returns the name of this message.
        /// </summary>
        /// <remarks>
        /// Used to construct the message.
        /// </remarks>
        protected override string MsgName
        {
            get { return "Norm_ClearWorklistMemory"; }
        } // MsgName

        /// <summary>
        /// Called before serialisation. Provides the message the opportunity to create e.g. child elements.
        /// </summary>
        /// <param name="dataElement">
        /// The XML element to which new child elements can be added.
        /// </param>
        protected override void ToXml(XmlElement dataElement)
        {

        } // ToXml (1)

        /// <summary>
        /// Returns true to request creation of a default header section.
        /// </summary>
        protected override bool HeaderNeeded
        {
            // The default header is the only content of this message.
            get { return true;}
        }
    } // Norm_ClearWorklistMemory
} // Garlario.MCS.CommonMessages

using System;
using System.Xml;

using Garlario.MCS.Misc;
using Garlario.MCS.Messages.Standard;

namespace Garlario.MCS.CommonMessages
{
    /// <summary>
    /// Describes the EndRun message
    /// </summary>
    public sealed class EndRun : Message
    {
        private HeaderTag _header;

        /// <summary>
        /// Returns the header of the message.
        /// </summary>
        public HeaderTag Header
        {
            get { return this._header; }
        }


        /// <summary>
        /// Creates a message with no header. Header stays null until one is parsed from XML.
        /// </summary>
        public EndRun() : base() { }

        /// <summary>
        /// Initializes a new instance of the EndRun class from a given XML message.
        /// </summary>
        /// <param name="inMsg">
        /// The XML message the instance is to be initialized from.
        /// </param>
        public EndRun(string inMsg)
            : base(inMsg)
        {
            // Header is parsed only for a valid message; otherwise it remains null.
            if (this.Valid)
            {
                this._header = new HeaderTag(this.XmlRootElement.SelectSingleNode("Header"));
            }
        }

        /// <summary>
        /// Gets a new instance of this message.
        /// </summary>
        /// <param name="inMsg">
        /// The message as a string.
        /// </param>
        protected override Message GetInstance(string inMsg)
        {
            return new EndRun(inMsg);
        }

        /// <summary>
        /// Returns the name of this message.
        /// </summary>
        /// <remarks>
        /// Used to construct the message.
        /// </remarks>
        protected override string MsgName
        {
            get { return "EndRun"; }
        }

        /// <summary>
        /// Called before serialisation. Provides the message the opportunity to create e.g. child elements.
        /// </summary>
        /// <param name="dataElement">
        /// The XML element to which new child elements can be added.
        /// </param>
        protected override void ToXml(XmlElement dataElement)
        {
        }


        /// <summary>
        /// Describes the EndRun header
        /// </summary>
        public sealed class HeaderTag
        {
            private string _system;
            private DateTime _time;

            /// <summary>
            /// Returns the computer identifier of the computer sending the message
            /// </summary>
            public string System
            {
                get { return this._system; }
            }

            /// <summary>
            /// Returns the time parsed from the format "yyyyMMddHHmmssfff"
            /// </summary>
            public DateTime Time
            {
                get { return this._time; }
            }

            /// <summary>
            /// Constructs a new Instance of HeaderTag and parse the header information from an XmlNode
            /// </summary>
            /// <param name="xmlNode">
            /// The XmlNode used to parse the header information
            /// </param>
            public HeaderTag(XmlNode xmlNode)
            {
                // Both System and Time child elements are required. A missing one throws on the
                // null node.
                this._system = xmlNode.SelectSingleNode("System").InnerText;
                // Requires exactly 17 digits including milliseconds. A null provider means the
                // current culture, and any other layout throws FormatException.
                this._time = DateTime.ParseExact(xmlNode.SelectSingleNode("Time").InnerText, Timestamp.FORMAT, null);
            }
        } // HeaderTag
    } // EndRun
} // Garlario.MCS.CommonMessages

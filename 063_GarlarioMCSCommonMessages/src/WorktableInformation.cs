using System;
using System.Xml;

using Garlario.MCS.Messages.Standard;
using System.Globalization;

namespace Garlario.MCS.CommonMessages
{
    /// <summary>
    /// Describes the WorktableInformation message.
    /// </summary>
    public sealed class WorktableInformation : Message
    {
        /// <summary>
        /// Sentinels for "not set": grid and site are clamped up to -1, and an empty value is
        /// written as empty text.
        /// </summary>
        private const int       UNDEFINED_VALUE_INT     = -1;
        private const string    UNDEFINED_VALUE_STRING  = "";
        private Position _position;
        private Type _type;
        private string _processName;
        private string _scriptName;


        /// <summary>
        /// Return position of selection
        /// </summary>
        public Position WiPosition
        {
            get { return this._position; }
            set
            {
                this._position = value;
            }
        }

        /// <summary>
        /// Return type of the worktable item.
        /// </summary>
        public Type WiType
        {
            get { return this._type; }
            set
            {
                this._type = value;
            }
        }


        /// <summary>
        /// Return Script Name
        /// </summary>
        public string ScriptName
        {
            get { return this._scriptName; }
            set
            {
                this._scriptName = value;
            }
        }

        /// <summary>
        /// Return Process Name
        /// </summary>
        public string ProcessName
        {
            get { return this._processName; }
            set
            {
                this._processName = value;
            }
        }


        /// <summary>
        /// Constructs an instance of the WorktableInformation class.
        /// </summary>
        public WorktableInformation()
        {
            // Defaults ensure the header tags are written with empty text rather than null.
            this._processName = string.Empty;
            this._scriptName = string.Empty;
        }
        /// <summary>
        /// Initializes a new instance of the WorktableInformation class from a given XML message.
        /// </summary>
        /// <param name="inMsg">
        /// The XML message the instance is to be initialized from.
        /// </param>
        public WorktableInformation(string inMsg)
            : base(inMsg)
        {
            if (this.Valid)
            {
                // Position and Type are filled only for a valid message. Both must be set before
                // ToXml is called.
                _position = new Position(this.XmlRootElement.SelectSingleNode(Position.XMLTAG_POSITION));
                _type = new Type(this.XmlRootElement.SelectSingleNode(Type.XMLTAG_TYPE));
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
            return new WorktableInformation(inMsg);
        } // GetInstance (1)

        /// <summary>
        /// Returns the name of this message.
        /// </summary>
        /// <remarks>
        /// Used to construct the message.
        /// </remarks>
        protected override string MsgName
        {
            get { return "WorktableInformation"; }
        } // MsgName

        /// <summary>
        /// Called before serialisation. Provides the message the opportunity to create e.g. child elements.
        /// </summary>
        /// <param name="dataElement">
        /// The XML element to which new child elements can be added.
        /// </param>
        protected override void ToXml(XmlElement dataElement)
        {
            // Handle Header
            XmlElement headerTag = this.GetHeader();

            // add process and script name to the header
            XmlElement processNameTag = dataElement.OwnerDocument.CreateElement("ProcessName");
            processNameTag.InnerText = this.ProcessName;
            headerTag.AppendChild(processNameTag);

            XmlElement scriptNameTag = dataElement.OwnerDocument.CreateElement("ScriptName");
            scriptNameTag.InnerText = this.ScriptName;
            headerTag.AppendChild(scriptNameTag);
            
            // The header must be appended before Position and Type so that it comes first in the
            // data element.
            dataElement.AppendChild(headerTag);

            // Handle Position Tag
            this._position.ToXml(dataElement);

            // handle Type Tag
            this._type.ToXml(dataElement);
        } // ToXml (1)

        /// <summary>
        /// Returns a prefix to define the query type, e.g. "Req".
        /// </summary>
        public override string MsgTypePrefix
        {
            // An empty prefix and an empty sender group leave the message name unqualified.
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns a message sender group.
        /// </summary>
        public override string MsgSenderGroup
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns the filename of the XML schema for this message.
        /// </summary>
        protected override string SchemaName
        {
            get
            {
                // Uses the runtime type name, giving "WorktableInformation.xsd".
                return this.GetType().Name + ".xsd";
            }
        } // SchemaName

        /// <summary>
        /// Returns false to avoid creation of a default header section.
        /// </summary>
        protected override bool HeaderNeeded
        {
            get { return false; }
        }


        public sealed class Position
        {

            #region constants

            public const string XMLTAG_POSITION     = "Position";
            public const string XMLATTR_GRID        = "Grid";
            public const string XMLATTR_SITE        = "Site";

            #endregion

            #region local variables

            private string _value;
            private int _grid;
            private int _site;
            #endregion

            #region properties

            public string Value
            {
                get { return _value; }
                set { _value = value; }
            }
            public int Grid
            {
                get { return _grid; }
                set { _grid = value; }
            }
            public int Site
            {
                get { return _site; }
                set { _site = value; }
            }
            #endregion

            #region constructors
            /// <summary>
            /// Constructs a new instance of the WorktableInformation.Position class from an XmlNode
            /// </summary>
            /// <param name="xmlNode">
            /// The position XmlNode
            /// </param>
            public Position(XmlNode xmlNode)
            {
                this._value = xmlNode.InnerText == null ? UNDEFINED_VALUE_STRING : xmlNode.InnerText;

                // Grid and Site attributes are required and must be integers; otherwise
                // Int32.Parse or the null attribute throws.
                _grid = Int32.Parse(xmlNode.Attributes[XMLATTR_GRID].Value);
                _site = Int32.Parse(xmlNode.Attributes[XMLATTR_SITE].Value);
            }

            /// <summary>
            /// Constructs a new instance of the WorktableInformation.Position class from grid, site and value
            /// </summary>
            /// <param name="grid">
            /// Grid ID where the sample/labware is located
            /// </param>
            /// <param name="site">
            /// Site ID where the sample/labware is located
            /// </param>
            /// <param name="value">
            /// Additional information
            /// </param>
            public Position(int grid, int site, string value)
            {
                this._value = value;


                // Anything below -1 is clamped to -1. For example, a site of -5 is stored as -1,
                // while values of -1 and above are kept as given.
                this._site = site < UNDEFINED_VALUE_INT ? UNDEFINED_VALUE_INT : site;
                this._grid = grid < UNDEFINED_VALUE_INT ? UNDEFINED_VALUE_INT : grid;
            }

            /// <summary>
            /// Constructs a new instance of the WorktableInformation.Position class from grid and site
            /// </summary>
            /// <param name="grid">
            /// Grid ID where the sample/labware is located
            /// </param>
            /// <param name="site">
            /// Site ID where the sample/labware is located
            /// </param>
            public Position(int grid, int site)
                : this(grid, site, UNDEFINED_VALUE_STRING)
            {

            }

            #endregion

            #region methods
            /// <summary>
            /// Converts the Position object into an XML element and appends it to the parent tag
            /// </summary>
            /// <param name="dataElement">
            /// The XML element to which new child elements can be added.
            /// </param>
            public void ToXml(XmlElement dataElement)
            {
                XmlElement parentTag = dataElement;

                XmlAttribute attr;
                // Create position tag
                XmlElement positionTag = parentTag.OwnerDocument.CreateElement(WorktableInformation.Position.XMLTAG_POSITION);
                //	set value for the position tag

                switch (this._value)
                {
                    // The undefined marker and any other value are both written as the element's
                    // text. The marker yields an empty element.
                    case UNDEFINED_VALUE_STRING:
                        positionTag.InnerText = String.Empty;
                        break;
                    default:
                        positionTag.InnerText = this._value.ToString();
                        break;
                }

                // set attributes
                attr = positionTag.OwnerDocument.CreateAttribute(WorktableInformation.Position.XMLATTR_GRID);
                attr.Value = _grid.ToString();
                positionTag.Attributes.Append(attr);

                attr = positionTag.OwnerDocument.CreateAttribute(WorktableInformation.Position.XMLATTR_SITE);
                attr.Value = _site.ToString();
                positionTag.Attributes.Append(attr);

                // finally, append the position tag to the parent tag
                parentTag.AppendChild(positionTag);
            }
            #endregion

        } // Position

        public sealed class Type
        {
            #region constants

            public const string XMLTAG_TYPE             = "Type";
            public const string XMLATTR_CARRIERTYPE     = "CarrierTypeName";
            public const string XMLATTR_CARRIERCODE     = "CarrierCode";
            public const string XMLATTR_NOOFSITES       = "NoOfSites";
            public const string XMLATTR_LABWARETYPE     = "LabwareType";
            public const string XMLATTR_LABEL           = "Label";
            public const string XMLATTR_XWELLS          = "XWells";
            public const string XMLATTR_YWELLS          = "YWells";
            public const string XMLATTR_CARRIERXSIZE    = "CarrierXSize";
            public const string XMLATTR_CARRIERYSIZE    = "CarrierYSize";
            public const string XMLATTR_SYSTEMTYPE      = "SystemType";

            #endregion


            #region local variables

            private string      _value;
            private string      _carrierTypeName;
            private int         _carrierCode;
            private int         _noOfSites;
            private string      _labwareType;
            private string      _label;
            private int         _xWells;
            private int         _yWells;
            private double      _carrierXSize;
            private double      _carrierYSize;
            private string      _systemType;
            #endregion

            #region properties
            public string Value
            {
                get { return _value;    }
                set { _value = value;   }
            }
            public string CarrierTypeName
            {
                get { return _carrierTypeName;  }
                set { _carrierTypeName = value; }
            }
            public int CarrierCode
            {
                get { return _carrierCode;  }
                set { _carrierCode = value; }
            }
            public int NoOfSites
            {
                get { return _noOfSites;    }
                set { _noOfSites = value;   }
            }
            public string LabwareType
            {
                get { return _labwareType;  }
                set { _labwareType = value; }
            }
            public string Label
            {
                get { return _label;    }
                set { _label = value;   }
            }
            public int XWells
            {
                get { return _xWells;   }
                set { _xWells = value;  }
            }
            public int YWells
            {
                get { return _yWells;   }
                set { _yWells = value;  }
            }
            public double CarrierXSize
            {
                get { return _carrierXSize; }
                set { _carrierXSize = value;    }
            }
            public double CarrierYSize
            {
                get { return _carrierYSize; }
                set { _carrierYSize = value;    }
            }
            public string SystemType
            {
                get { return _systemType;   }
                set { _systemType = value;  }
            }
            #endregion

            #region constructors
            /// <summary>
            /// Constructs a new instance of the WorktableInformation.Type class with the properties from the supplied xml node.
            /// </summary>
            /// <param name="xmlNode">
            /// An xml node describing the properties of a worktable item
            /// </param>
            public Type(XmlNode xmlNode)
            {
                this._value = xmlNode.InnerText == null ? UNDEFINED_VALUE_STRING : xmlNode.InnerText;


                // Every attribute read here is required. A missing one throws on the null
                // attribute, and integer attributes must parse.
                this._carrierTypeName   = xmlNode.Attributes[XMLATTR_CARRIERTYPE].Value;

                this._carrierCode       = Int32.Parse(  xmlNode.Attributes[XMLATTR_CARRIERCODE].Value);
                this._noOfSites         = Int32.Parse(  xmlNode.Attributes[XMLATTR_NOOFSITES].Value);

                this._labwareType       = xmlNode.Attributes[XMLATTR_LABWARETYPE].Value;
                this._label             = xmlNode.Attributes[XMLATTR_LABEL].Value;

                this._xWells            = Int32.Parse(  xmlNode.Attributes[XMLATTR_XWELLS].Value);
                this._yWells            = Int32.Parse(  xmlNode.Attributes[XMLATTR_YWELLS].Value);

                // Sizes are read with invariant culture to match how ToXml writes them, so "12.5"
                // round-trips on any locale.
                this._carrierXSize      = Convert.ToDouble(xmlNode.Attributes[XMLATTR_CARRIERXSIZE].Value, CultureInfo.InvariantCulture);
                this._carrierYSize      = Convert.ToDouble(xmlNode.Attributes[XMLATTR_CARRIERYSIZE].Value, CultureInfo.InvariantCulture);

                this._systemType        = xmlNode.Attributes[XMLATTR_SYSTEMTYPE].Value;
            }

            /// <summary>
            /// Leaves strings null and numbers zero. Callers are expected to set the properties
            /// before ToXml.
            /// </summary>
            public Type()
            {}
            #endregion

            #region methods

            /// <summary>
            /// Converts the WorktableInformation.Type object into an XML element and appends it to the parent tag
            /// </summary>
            /// <param name="dataElement">
            /// The XML element to which new child elements can be added.
            /// </param>
            public void ToXml(XmlElement dataElement)
            {
                XmlElement parentTag = dataElement;

                XmlAttribute attr;

                // Create data tag
                XmlElement typeTag = parentTag.OwnerDocument.CreateElement(WorktableInformation.Type.XMLTAG_TYPE);
                //	set label
                typeTag.InnerText = this._value;

                // set attributes
                // Carrier
                attr = typeTag.OwnerDocument.CreateAttribute(WorktableInformation.Type.XMLATTR_CARRIERTYPE);
                attr.Value = _carrierTypeName;
                typeTag.Attributes.Append(attr);

                attr = typeTag.OwnerDocument.CreateAttribute(WorktableInformation.Type.XMLATTR_CARRIERCODE);
                attr.Value = _carrierCode.ToString();
                typeTag.Attributes.Append(attr);

                attr = typeTag.OwnerDocument.CreateAttribute(WorktableInformation.Type.XMLATTR_NOOFSITES);
                attr.Value = _noOfSites.ToString();
                typeTag.Attributes.Append(attr);

                // Labware
                attr = typeTag.OwnerDocument.CreateAttribute(WorktableInformation.Type.XMLATTR_LABWARETYPE);
                attr.Value = _labwareType;
                typeTag.Attributes.Append(attr);

                attr = typeTag.OwnerDocument.CreateAttribute(WorktableInformation.Type.XMLATTR_LABEL);
                attr.Value = _label;
                typeTag.Attributes.Append(attr);

                attr = typeTag.OwnerDocument.CreateAttribute(WorktableInformation.Type.XMLATTR_XWELLS);
                attr.Value = _xWells.ToString();
                typeTag.Attributes.Append(attr);

                attr = typeTag.OwnerDocument.CreateAttribute(WorktableInformation.Type.XMLATTR_YWELLS);
                attr.Value = _yWells.ToString();
                typeTag.Attributes.Append(attr);

                // Carrier size
                attr = typeTag.OwnerDocument.CreateAttribute(WorktableInformation.Type.XMLATTR_CARRIERXSIZE);
                // Invariant culture keeps the dot separator so that the Type constructor can parse
                // the value back.
                attr.Value = _carrierXSize.ToString(CultureInfo.InvariantCulture);
                typeTag.Attributes.Append(attr);

                attr = typeTag.OwnerDocument.CreateAttribute(WorktableInformation.Type.XMLATTR_CARRIERYSIZE);
                attr.Value = _carrierYSize.ToString(CultureInfo.InvariantCulture);
                typeTag.Attributes.Append(attr);

                // System Type
                attr = typeTag.OwnerDocument.CreateAttribute(WorktableInformation.Type.XMLATTR_SYSTEMTYPE);
                attr.Value = _systemType;
                typeTag.Attributes.Append(attr);

                // finally, append the type tag to the parent tag
                parentTag.AppendChild(typeTag);

            }
            #endregion
        } // Type
    } // WorktableInformation
} // Garlario.MCS.CommonMessages

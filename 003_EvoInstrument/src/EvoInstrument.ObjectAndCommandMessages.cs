namespace EvoInstrument
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Windows.Forms;
    using System.Xml.Schema;
    using MCSLib;

    /// <summary>
    /// Class definition for a XML message to redirect message -> response
    /// </summary>
    public class XmlMsgCarrierHasBeenMovedResult : XmlMsgResult
    {
        private bool Result;
        private string MacroName;
        private string Parameter;
        private string Message;

        /// <param name="pMsgId"></param>
        /// <param name="pSender"></param>
        /// <param name="pResult"></param>
        /// <param name="pMacroName"></param>
        /// <param name="pParameter"></param>
        /// <param name="pMessage"></param>
        public XmlMsgCarrierHasBeenMovedResult(long pMsgId, string pSender, bool pResult, string pMacroName, string pParameter, string pMessage)
            : base(pMsgId, pSender, "")
        {
            // Valid turns true only after XmlContent is fully built; if any write throws, the
            // constructor fails and no object is returned.
            Valid = false;
            XmlDocType = "FACTS_CarrierHasBeenMovedResult";
            Result = pResult;
            MacroName = pMacroName;
            // The parameter is turned into its parameter-string form before it is stored in the
            // field.
            XmlMsgBase.ConvertStringToParameterString(ref pParameter);
            Parameter = pParameter;
            Message = pMessage;

            System.IO.StringWriter sw = new System.IO.StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;

            // Raw text bypasses the writer's indentation, so the empty-value branches below add
            // their own newline and two spaces to line up with the indented siblings.
            xtw.WriteStartElement(XmlDocType);
            xtw.WriteElementString("MsgID", MsgId.ToString());
            // The success flag goes out as "1" or "0", not "True" or "False".
            xtw.WriteElementString("Result", (Result == true) ? "1" : "0");
            xtw.WriteElementString("Macro", MacroName);
            // An empty Parameter is written raw so the reply holds an explicit open and close tag
            // pair, not the self-closing form WriteElementString produces for an empty value.
            if (Parameter == "") xtw.WriteRaw("\n  <Parameter></Parameter>");
            else xtw.WriteElementString("Parameter", Parameter);
            // Same rule for ErrorText: an empty message still yields an explicit
            // <ErrorText></ErrorText> pair.
            if (Message == "") xtw.WriteRaw("\n  <ErrorText></ErrorText>");
            else xtw.WriteElementString("ErrorText", Message);
            // After raw content the writer does not indent the closing tag, so a newline is
            // written by hand to put the end tag on its own line.
            xtw.WriteRaw("\n");
            xtw.WriteEndElement();
            xtw.Close();

            // The reply text is taken only after Close, so everything the writer buffered is in
            // the string.
            XmlContent = sw.ToString();
            Valid = true;
        }
    } // end of Class XmlMsgCarrierHasBeenMovedResult


    /// <summary>
    /// Class definition for the XML message from the FACTS server
    /// </summary>
    public class XmlMsgLabwareHasBeenMoved : XmlMsgBase
    {
        private int SourceGrid;
        private int SourceSite;
        private int DestGrid;
        private int DestSite;
        private string MacroName;
        private string Parameter;
        private string CarrierType;
        private int CarrierCode;
        private int NumberOfSites;

        /// <summary>
        /// Constructor
        /// </summary>
        public XmlMsgLabwareHasBeenMoved(string pContent) : base(pContent)
        {
            XmlDocType = "FACTS_LabwareHasBeenMoved";
            Valid = false;
        }

        /// <summary>
        /// Parse content as an XML document
        /// </summary>
        public override void Parse()
        {
            Valid = false;

            XmlDocument xmlSource = new XmlDocument();
            // With no resolver, external DTDs and entities are never fetched while loading.
            xmlSource.XmlResolver = null;
            // LoadXml sits outside the try, so malformed XML throws out of Parse rather than only
            // leaving Valid false.
            xmlSource.LoadXml(XmlContent);

            //*** Parse FACTS_LabwareHasBeenMoved element
            if (xmlSource.DocumentElement.Name.CompareTo("FACTS_LabwareHasBeenMoved") == 0)
            {
                // A missing node (InnerText on null), an empty or non-numeric value, or a number
                // beyond Int32 all land in the empty catch; Valid stays false and the fields read
                // before the failure keep their new values.
                try
                {
                    // The paths start with "//", so the first matching element anywhere in the
                    // document is used.
                    SourceGrid = Convert.ToInt32(xmlSource.SelectSingleNode("//Source/Grid").InnerText);
                    SourceSite = Convert.ToInt32(xmlSource.SelectSingleNode("//Source/Site").InnerText);
                    DestGrid = Convert.ToInt32(xmlSource.SelectSingleNode("//Destination/Grid").InnerText);
                    DestSite = Convert.ToInt32(xmlSource.SelectSingleNode("//Destination/Site").InnerText);
                    // Type, Code and NumberOfSites are decoded from parameter-string form before
                    // use; Code and NumberOfSites must then be whole numbers.
                    CarrierType = XmlMsgBase.ConvertParameterStringToString(xmlSource.SelectSingleNode("//Destination/Type").InnerText);
                    CarrierCode = Convert.ToInt32(XmlMsgBase.ConvertParameterStringToString(xmlSource.SelectSingleNode("//Destination/Code").InnerText));
                    NumberOfSites = Convert.ToInt32(XmlMsgBase.ConvertParameterStringToString(xmlSource.SelectSingleNode("//Destination/NumberOfSites").InnerText));
                    // The macro name is taken as sent; only the parameter is decoded.
                    MacroName = xmlSource.SelectSingleNode("//Macro").InnerText;
                    Parameter = XmlMsgBase.ConvertParameterStringToString(xmlSource.SelectSingleNode("//Parameter").InnerText);
                    Valid = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns source grid
        /// </summary>
        /// <returns>Source Grid</returns>
        public int GetSrcGrid()
        {
            return (SourceGrid);
        }

        /// <summary>
        /// Returns source site
        /// </summary>
        /// <returns>Source site</returns>
        public int GetSrcSite()
        {
            return (SourceSite);
        }

        /// <summary>
        /// Returns destination grid
        /// </summary>
        /// <returns>Destination grid</returns>
        public int GetDestGrid()
        {
            return (DestGrid);
        }

        /// <summary>
        /// Returns destination site
        /// </summary>
        /// <returns>Destination site</returns>
        public int GetDestSite()
        {
            return (DestSite);
        }

        /// <summary>
        /// Returns macro
        /// </summary>
        /// <returns>Macro name</returns>
        public string GetMacro()
        {
            return (MacroName);
        }

        /// <summary>
        /// Returns parameter
        /// </summary>
        /// <returns>Macro parameter</returns>
        public string GetParameter()
        {
            return (Parameter);
        }

        /// <summary>
        /// Get Carrier Type
        /// </summary>
        /// <returns>Carrier type</returns>
        public string GetCarrType()
        {
            return (CarrierType);
        }

        /// <summary>
        /// Returns the carrier code
        /// </summary>
        /// <returns>Carrier code</returns>
        public int GetCarrCode()
        {
            return (CarrierCode);
        }

        /// <summary>
        /// Gets the number of sites on the carrier
        /// </summary>
        /// <returns>Number of sites on carrier</returns>
        public int GetNumOfSites()
        {
            return NumberOfSites;
        }
    } // end of Class XmlMsgLabwareHasBeenMoved



    /// <summary>
    /// Class definition for a XML message to redirect message -> response
    /// </summary>
    public class XmlMsgLabwareHasBeenMovedResult : XmlMsgResult
    {
        private bool Result;
        private string MacroName;
        private string Parameter;
        private string Message;

        /// <param name="pMsgId"></param>
        /// <param name="pSender"></param>
        /// <param name="pResult"></param>
        /// <param name="pMacroName"></param>
        /// <param name="pParameter"></param>
        /// <param name="pMessage"></param>
        public XmlMsgLabwareHasBeenMovedResult(long pMsgId, string pSender, bool pResult, string pMacroName, string pParameter, string pMessage)
            : base(pMsgId, pSender, "")
        {

            Valid = false;
            XmlDocType = "FACTS_LabwareHasBeenMovedResult";
            Result = pResult;
            MacroName = pMacroName;
            XmlMsgBase.ConvertStringToParameterString(ref pParameter);
            Parameter = pParameter;
            Message = pMessage;

            System.IO.StringWriter sw = new System.IO.StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;

            xtw.WriteStartElement(XmlDocType);
            xtw.WriteElementString("MsgID", MsgId.ToString());
            xtw.WriteElementString("Result", (Result == true) ? "1" : "0");
            xtw.WriteElementString("Macro", MacroName);
            if (Parameter == "") xtw.WriteRaw("\n  <Parameter></Parameter>");
            else xtw.WriteElementString("Parameter", Parameter);
            if (Message == "") xtw.WriteRaw("\n  <ErrorText></ErrorText>");
            else xtw.WriteElementString("ErrorText", Message);
            xtw.WriteRaw("\n");
            xtw.WriteEndElement();
            xtw.Close();

            XmlContent = sw.ToString();
            Valid = true;
        }
    } // end of Class XmlMsgLabwareHasBeenMovedResult



    /// <summary>
    /// Class definition for a XML message
    /// </summary>
    public class XmlMsgLabwareHasBeenLabelled : XmlMsgBase
    {
        private int Grid;
        private int Site;
        private string Label;
        private string MacroName;
        private string Parameter;

        /// <summary>
        /// Constructor
        /// </summary>
        public XmlMsgLabwareHasBeenLabelled(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_LabwareHasBeenLabelled";
            Valid = false;
        }

        /// <summary>
        /// Parse content as an XML document
        /// </summary>
        public override void Parse()
        {

            Valid = false;

            XmlDocument xmlSource = new XmlDocument();
            xmlSource.XmlResolver = null;
            // Malformed XML throws here, outside the try below.
            xmlSource.LoadXml(XmlContent);

            //*** Parse FACTS_LabwareHasBeenLabelled element
            if (xmlSource.DocumentElement.Name.CompareTo("FACTS_LabwareHasBeenLabelled") == 0)
            {
                // Same rule as the moved message: any missing or non-numeric element is swallowed
                // and Valid stays false.
                try
                {
                    // "//Grid" and "//Site" take the first such element anywhere under the root.
                    Grid = Convert.ToInt32(xmlSource.SelectSingleNode("//Grid").InnerText);
                    Site = Convert.ToInt32(xmlSource.SelectSingleNode("//Site").InnerText);
                    // The label is kept as raw text and may be empty.
                    Label = xmlSource.SelectSingleNode("//Label").InnerText;
                    MacroName = xmlSource.SelectSingleNode("//Macro").InnerText;
                    MacroName = xmlSource.SelectSingleNode("//Macro").InnerText;
                    Parameter = XmlMsgBase.ConvertParameterStringToString(xmlSource.SelectSingleNode("//Parameter").InnerText);
                    Valid = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns grid
        /// </summary>
        /// <returns>Grid</returns>
        public int GetGrid()
        {
            return (Grid);
        }

        /// <summary>
        /// Returns site
        /// </summary>
        /// <returns>Site</returns>
        public int GetSite()
        {
            return (Site);
        }

        /// <summary>
        /// Returns label
        /// </summary>
        /// <returns>label</returns>
        public string GetLabel()
        {
            return (Label);
        }

        /// <summary>
        /// Returns macro
        /// </summary>
        /// <returns>Macro name</returns>
        public string GetMacro()
        {
            return (MacroName);
        }

        /// <summary>
        /// Returns parameter
        /// </summary>
        /// <returns>Macro parameter</returns>
        public string GetParameter()
        {
            return (Parameter);
        }
    } // end of Class XmlMsgLabwareHasBeenLabelled



    /// <summary>
    /// Class definition for a XML message to redirect message -> response
    /// </summary>
    public class XmlMsgLabwareHasBeenLabelledResult : XmlMsgResult
    {
        private bool Result;
        private string MacroName;
        private string Parameter;
        private string Message;

        /// <param name="pMsgId"></param>
        /// <param name="pSender"></param>
        /// <param name="pResult"></param>
        /// <param name="pMacroName"></param>
        /// <param name="pParameter"></param>
        /// <param name="pMessage"></param>
        public XmlMsgLabwareHasBeenLabelledResult(long pMsgId, string pSender, bool pResult, string pMacroName, string pParameter, string pMessage)
            : base(pMsgId, pSender, "")
        {

            Valid = false;
            XmlDocType = "FACTS_LabwareHasBeenLabelledResult";
            Result = pResult;
            MacroName = pMacroName;
            XmlMsgBase.ConvertStringToParameterString(ref pParameter);
            Parameter = pParameter;
            Message = pMessage;

            System.IO.StringWriter sw = new System.IO.StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;

            xtw.WriteStartElement(XmlDocType);
            xtw.WriteElementString("MsgID", MsgId.ToString());
            xtw.WriteElementString("Result", (Result == true) ? "1" : "0");
            xtw.WriteElementString("Macro", MacroName);
            if (Parameter == "") xtw.WriteRaw("\n  <Parameter></Parameter>");
            else xtw.WriteElementString("Parameter", Parameter);
            if (Message == "") xtw.WriteRaw("\n  <ErrorText></ErrorText>");
            else xtw.WriteElementString("ErrorText", Message);
            xtw.WriteRaw("\n");
            xtw.WriteEndElement();
            xtw.Close();

            XmlContent = sw.ToString();
            Valid = true;
        }
    } // end of Class XmlMsgLabwareHasBeenLabelledResult




    /// <summary>
    /// Class definition for a XML message
    /// </summary>
    public class XmlMsgCanObjectBeDeleted : XmlMsgBase
    {
        private int Grid;
        private int Site;
        private string MacroName;
        private string Parameter;

        /// <summary>
        /// Constructor
        /// </summary>
        public XmlMsgCanObjectBeDeleted(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_CanObjectBeDeleted";
            Valid = false;
        }

        /// <summary>
        /// Parse content as an XML document
        /// </summary>
        public override void Parse()
        {

            Valid = false;

            XmlDocument xmlSource = new XmlDocument();
            xmlSource.XmlResolver = null;
            // Malformed XML throws here, outside the try below.
            xmlSource.LoadXml(XmlContent);

            //*** Parse FACTS_CanObjectBeDeleted element
            if (xmlSource.DocumentElement.Name.CompareTo("FACTS_CanObjectBeDeleted") == 0)
            {
                // A missing element or a Grid or Site outside Int32 range is swallowed and leaves
                // Valid false.
                try
                {
                    Grid = Convert.ToInt32(xmlSource.SelectSingleNode("//Grid").InnerText);
                    Site = Convert.ToInt32(xmlSource.SelectSingleNode("//Site").InnerText);
                    MacroName = xmlSource.SelectSingleNode("//Macro").InnerText;
                    Parameter = XmlMsgBase.ConvertParameterStringToString(xmlSource.SelectSingleNode("//Parameter").InnerText);
                    Valid = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns grid
        /// </summary>
        /// <returns>Grid</returns>
        public int GetGrid()
        {
            return (Grid);
        }

        /// <summary>
        /// Returns site
        /// </summary>
        /// <returns>Site</returns>
        public int GetSite()
        {
            return (Site);
        }

        /// <summary>
        /// Returns macro
        /// </summary>
        /// <returns>Macro name</returns>
        public string GetMacro()
        {
            return (MacroName);
        }

        /// <summary>
        /// Returns parameter
        /// </summary>
        /// <returns>Macro parameter</returns>
        public string GetParameter()
        {
            return (Parameter);
        }
    } // end of Class XmlMsgCanObjectBeDeleted



    /// <summary>
    /// Class definition for a XML message to redirect message -> response
    /// </summary>
    public class XmlMsgCanObjectBeDeletedResult : XmlMsgResult
    {
        /// <summary>
        /// This reply carries only the message id and the yes or no answer; no macro, parameter or
        /// error text.
        /// </summary>
        private bool Result;

        /// <param name="pMsgId"></param>
        /// <param name="pSender"></param>
        /// <param name="pResult"></param>
        public XmlMsgCanObjectBeDeletedResult(long pMsgId, string pSender, bool pResult)
            : base(pMsgId, pSender, "")
        {
            Valid = false;

            XmlDocType = "FACTS_CanObjectBeDeletedResult";
            Result = pResult;

            System.IO.StringWriter sw = new System.IO.StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;

            xtw.WriteStartElement(XmlDocType);
            xtw.WriteElementString("MsgID", MsgId.ToString());
            // "1" means the object may be deleted, "0" that it may not.
            xtw.WriteElementString("Result", (Result == true) ? "1" : "0");
            xtw.WriteEndElement();
            xtw.Close();

            XmlContent = sw.ToString();
            Valid = true;
        }
    } // end of Class XmlMsgCanObjectBeDeletedResult


    /// <summary>
    /// Class definition for a XML message
    /// </summary>
    public class XmlMsgConfigure : XmlMsgBase
    {
        private string Parent;
        private ProductType Type;
        private bool NeedSignature;

        /// <summary>
        /// Constructor
        /// </summary>
        public XmlMsgConfigure(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleConfigure";
            Valid = false;
        }

        /// <summary>
        /// Parse content as an XML document
        /// </summary>
        public override void Parse()
        {
            // The root element value is read only to require that the root is present; the text
            // itself is discarded.
            String dummy = "";
            int dummy_int = -1;


            Valid = false;

            // Lookups of the root and Parent are not caught here, so if they fail the exception
            // leaves Parse and Valid stays false.
            GetElement("FACTS_ModuleConfigure", ref dummy);
            GetElement("Parent", ref Parent);
            // Type is optional: when the element is missing the cast is skipped and Type keeps its
            // earlier value.
            try
            {
                GetElement("Type", ref dummy_int);
                // The integer is cast without checking that it names a defined ProductType member.
                Type = (ProductType)dummy_int;
            }
            catch (XmlElementNotFound)
            {
            }
            // NeedSignature is optional too; a missing element keeps the earlier value, false by
            // default.
            try
            {
                GetElement("NeedSignature", ref NeedSignature);
            }
            catch (XmlElementNotFound)
            {
            }
            // Reached even when Type or NeedSignature were absent, so Valid does not mean every
            // field was sent.
            Valid = true;
        }

        public string GetParent()
        {
            return Parent;
        }

        public ProductType GetProductType()
        {
            return Type;
        }

        public bool GetNeedSignature()
        {
            return NeedSignature;
        }
    } // end of Class XmlMsgConfigure



    /// <summary>
    /// Class definition for a XML message to redirect message -> response
    /// </summary>
    public class XmlMsgConfigureResult : XmlMsgResult
    {
        /// <summary>
        /// Only the message id and the success flag are sent back for a configure request.
        /// </summary>
        private bool Result;

        /// <param name="pMsgId"></param>
        /// <param name="pSender"></param>
        /// <param name="pResult"></param>
        public XmlMsgConfigureResult(long pMsgId, string pSender, bool pResult)
            : base(pMsgId, pSender, "")
        {
            Valid = false;

            XmlDocType = "FACTS_ModuleConfigureResult";
            Result = pResult;

            System.IO.StringWriter sw = new System.IO.StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;

            xtw.WriteStartElement(XmlDocType);
            xtw.WriteElementString("MsgID", MsgId.ToString());
            xtw.WriteElementString("Result", (Result == true) ? "1" : "0");
            xtw.WriteEndElement();
            xtw.Close();

            XmlContent = sw.ToString();
            Valid = true;
        }
    } // end of Class XmlMsgConfigureResult


    /// <summary>
    /// Class definition for a XML message
    /// </summary>
    public class XmlMsgSendStringCommand : XmlMsgBase
    {
        private string Command;

        /// <summary>
        /// Constructor
        /// </summary>
        public XmlMsgSendStringCommand(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleSendStringCommand";
            Valid = false;
        }

        /// <summary>
        /// Parse content as an XML document
        /// </summary>
        public override void Parse()
        {
            String dummy = "";

            Valid = false;

            // Reading the root first makes a message with the wrong shape fail before Command is
            // read.
            GetElement("FACTS_ModuleSendStringCommand", ref dummy);
            // Command is required; a failed lookup leaves Parse by exception with Valid still
            // false.
            GetElement("Command", ref Command);

            // The command string is kept exactly as read, with no parameter-string decoding.
            Valid = true;
        }

        public string GetCommand()
        {
            return Command;
        }
    } // end of Class XmlMsgSendStringCommand


    /// <summary>
    /// Class definition for a XML message to redirect message -> response
    /// </summary>
    public class XmlMsgSendStringCommandResult : XmlMsgResult
    {
        private bool Result;
        private string Response;

        /// <param name="pMsgId"></param>
        /// <param name="pSender"></param>
        /// <param name="pResult"></param>
        /// <param name="pResponse"></param>
        public XmlMsgSendStringCommandResult(long pMsgId, string pSender, bool pResult, string pResponse)
            : base(pMsgId, pSender, "")
        {
            Valid = false;

            XmlDocType = "FACTS_ModuleSendStringCommandResult";
            Result = pResult;
            Response = pResponse;

            System.IO.StringWriter sw = new System.IO.StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;

            xtw.WriteStartElement(XmlDocType);
            xtw.WriteElementString("MsgID", MsgId.ToString());
            xtw.WriteElementString("Result", (Result == true) ? "1" : "0");
            // An empty response is written raw so it appears as an open and close tag pair, not a
            // self-closing element.
            if (Response == "")
            {
                // This raw element gets no leading indentation, unlike the other replies, and
                // carries its own newlines on both sides.
                xtw.WriteRaw("\n<Response></Response>\n");
            }
            else
            {
                // A non-empty response is escaped by the writer; it is not converted into
                // parameter-string form.
                xtw.WriteElementString("Response", Response);
            }
            xtw.WriteEndElement();
            xtw.Close();

            XmlContent = sw.ToString();
            Valid = true;
        }
    } // end of Class XmlMsgSendStringCommandResult
} // end of namespace EvoInstrument

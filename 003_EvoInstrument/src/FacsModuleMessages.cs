using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections;

namespace EvoInstrument
{
    #region XmlMsgWriteConfigurationResult

    /// <summary>
    /// This class implements the FACTS_WriteConfigurationResult result message.
    /// </summary>
    public class XmlMsgWriteConfigurationResult : XmlMsgResult
    {
        // members
        bool Result;
        /// <summary>
        /// Written empty as an explicit open/close tag pair and otherwise as escaped element text;
        /// see the constructor.
        /// </summary>
        string ErrorText;

        // functions

        /// <summary>
        /// This constructor is called to create the message in order to send to Module.
        /// </summary>
        /// <param name="pMsgId">the message id</param>
        /// <param name="pSender">the sender</param>
        /// <param name="pResult">the result of writing configuration to database</param>
        /// <param name="pErrorText">error message</param>
        public XmlMsgWriteConfigurationResult(long pMsgId, string pSender, bool pResult, String pErrorText)
            : base(pMsgId, pSender, "")
        {
            // Valid stays false until XmlContent is fully built, so an exception thrown while
            // writing leaves the message marked invalid.
            Valid = false;
            XmlDocType = "FACTS_ModuleWriteConfigurationResult";

            Result = pResult;
            ErrorText = pErrorText;

            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;

            // The root element name is XmlDocType. Receivers check the root name, so this string
            // must match the name they parse for.
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());

            // Booleans go on the wire as "1" or "0", not "true" or "false". The Parse methods in
            // this file read Result back from the same element.
            TextWriter.WriteElementString("Result", (Result == true) ? "1" : "0");
            // An empty text is written as raw text so the element always appears with an explicit
            // open and close tag. Raw text skips escaping, which only works here because the
            // string is a constant. A null ErrorText fails this comparison and takes the
            // WriteElementString branch.
            if (ErrorText == "")
                TextWriter.WriteRaw("<ErrorText></ErrorText>");
            else
                TextWriter.WriteElementString("ErrorText", ErrorText);

            TextWriter.WriteEndElement();

            // Closing flushes the writer; SWriter would otherwise be read before all output
            // reached it.
            TextWriter.Close();

            XmlContent = SWriter.ToString();
            Valid = true;
        }
    }

    #endregion // XmlMsgWriteConfigurationResult

    #region XmlMsgFillProfileCache

    /// <summary>
    /// One section, key and value triple sent in FACTS_ModuleFillProfileCache.
    /// </summary>
    public class ProfileItem
    {
        string section;
        string key;
        string keyvalue;
        /// <summary>
        /// No argument is checked. A null keyval makes WriteProfileItem throw when it reads Length.
        /// </summary>
        public ProfileItem(string sectionName, string keyName, string keyval)
        {
            section = sectionName;
            key = keyName;
            keyvalue = keyval;
        }

        public string Section
        {
            get 
	        { 
		        return section;
	        }
	        set 
	        { 
		        section = value;
	        }
        }
        public string Key
        {
	        get 
	        { 
		        return key;
	        }
	        set 
	        { 
		        key = value;
	        }
        }
        public string KeyValue
        {
	        get 
	        { 
		        return keyvalue;
	        }
	        set 
	        { 
		        keyvalue = value;
	        }
        }
    }

    /// <summary>
    /// This class implements the FACTS_ModuleFillProfileCache message.
    /// </summary>
    public class XmlMsgFillProfileCache : XmlMsgBase
    {
        //members
        private ArrayList profileCache;

        //functions
        public XmlMsgFillProfileCache()
        {
            // Valid stays false until BuildXMLMessage succeeds with a non-empty cache.
            XmlDocType = "FACTS_ModuleFillProfileCache";
            Valid = false;
        }

        /// <summary>
        /// Sets the profile items
        /// </summary>
        public ArrayList ProfileCache
        {
            // Write-only. Every element must be a ProfileItem, because BuildXMLMessage casts each
            // one.
            set { profileCache = value; }
        }

        /// <summary>
        /// Builds the XML message to be sent to LT
        /// </summary>
        public void BuildXMLMessage()
        {
            // If the cache is null or empty, nothing is built: XmlContent is not touched and Valid
            // stays false, so an empty cache message is never sent.
            if (profileCache != null && profileCache.Count > 0)
            {
                System.IO.StringWriter SWriter = new System.IO.StringWriter();
                System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
                TextWriter.Formatting = System.Xml.Formatting.Indented;

                TextWriter.WriteStartElement(XmlDocType);

                // Items are written in list order. Duplicate section/key pairs are not filtered
                // and are sent as they stand.
                for (int i = 0; i < profileCache.Count; i++)
                {
                    // A list element that is not a ProfileItem throws InvalidCastException here
                    // and leaves Valid false.
                    WriteProfileItem(TextWriter, (ProfileItem)profileCache[i]);
                }

                TextWriter.WriteEndElement();
                TextWriter.Close();

                XmlContent = SWriter.ToString();
                Valid = true;
            }
        }

        /// <summary>
        /// Writes one ProfileItem element with Section, Key and Value children.
        /// </summary>
        private void WriteProfileItem(XmlTextWriter textWriter, ProfileItem item)
        {
            textWriter.WriteStartElement("ProfileItem");

            textWriter.WriteElementString("Section", item.Section);
            textWriter.WriteElementString("Key", item.Key);
            // An empty value is sent as a single space, so the Value element always has content.
            // The receiver gets " " rather than "" for such keys. KeyValue must not be null.
            if (item.KeyValue.Length == 0)
                textWriter.WriteElementString("Value", " ");
            else
                textWriter.WriteElementString("Value", item.KeyValue);

            textWriter.WriteEndElement();
        }
    }

    #endregion // XmlMsgFillProfileCache

    #region XmlMsgCreate

    /// <summary>
    /// This class implements the FACTS_Create message.
    /// </summary>
    public class XmlMsgCreate : XmlMsgBase
    {
        /// <summary>
        /// This constructor is called for creating the message to send
        /// to FacsServer
        /// </summary>
        public XmlMsgCreate()
        {
            XmlDocType = "FACTS_Create";
            // The outgoing message has no payload, so its fixed content is valid from
            // construction.
            XmlContent = "<FACTS_Create></FACTS_Create>";
            Valid = true;
        }
        /// <summary>
        /// This constructor is called when the message was received from
        /// FacsServer, see LabWin.cs - StateConnecting.
        /// </summary>
        /// <param name="pContent">the xml content of the message String</param>
        public XmlMsgCreate(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_Create";
            // Received content is only valid once Parse has confirmed the root element.
            Valid = false;
        }
        // functions
        public override void Parse()
        {
            string test = "";
            // Valid is cleared first, so if GetElement throws the message stays invalid.
            Valid = false;
            // Only the root node is checked. The value read into test is not used.
            GetElement("FACTS_Create", ref test);    // parse the root node
            Valid = true;
        }
    }

    #endregion // XmlMsgCreate

    #region XmlMsgReady


    /// <summary>
    /// This class implements the FACTS_Ready message.
    /// </summary>
    public class XmlMsgReady : XmlMsgBase
    {
        /// <summary>
        /// This constructor is called for creating the message to send
        /// to FacsServer
        /// </summary>
        public XmlMsgReady()
        {
            XmlDocType = "FACTS_Ready";
            XmlContent = "<FACTS_Ready></FACTS_Ready>";
            Valid = true;
        }
    }

    #endregion // XmlMsgReady

    #region XmlMsgLoadINIVars

    /// <summary>
    /// This class implements the FACTS_LoadINIVars message.
    /// </summary>
    public class XmlMsgLoadINIVars : XmlMsgBase
    {
        /// <summary>
        /// This constructor is called for creating the message to send
        /// to FacsServer
        /// </summary>
        public XmlMsgLoadINIVars()
        {
            XmlDocType = "FACTS_LoadINIVars";
            XmlContent = "<FACTS_LoadINIVars></FACTS_LoadINIVars>";
            // The outgoing message has no payload, so it is valid immediately.
            Valid = true;
        }
        /// <summary>
        /// This constructor is called when the message was received from
        /// FacsServer, see LabWin.cs - StateConnecting.
        /// </summary>
        /// <param name="pContent">the xml content of the message String</param>
        public XmlMsgLoadINIVars(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_LoadINIVars";
            Valid = false;
        }
        // functions
        public override void Parse()
        {
            string test = "";
            Valid = false;
            // Only the root element is checked; the message has no other fields.
            GetElement("FACTS_LoadINIVars", ref test);    // parse the root node
            Valid = true;
        }
    }

    #endregion // XmlMsgLoadINIVars

    #region XmlMsgLoadINIVarsResult

    /// <summary>
    /// This class implements the FACTS_LoadINIVarsResult result message.
    /// </summary>
    public class XmlMsgLoadINIVarsResult : XmlMsgResult
    {
        // members
        bool Result;

        // functions

        /// <summary>
        /// This constructor is called to create the message in order to send to FacsModule
        /// </summary>
        /// <param name="pMsgId">the message id</param>
        /// <param name="pSender">the sender</param>
        /// <param name="pResult">the result of loading INI variables</param>
        public XmlMsgLoadINIVarsResult(long pMsgId, string pSender, bool pResult)
            : base(pMsgId, pSender, "")
        {
            Valid = false;
            XmlDocType = "FACTS_LoadINIVarsResult";

            // This class both builds the outgoing message here and parses the incoming one in
            // Parse, so both sides use the same "1"/"0" Result encoding.
            Result = pResult;

            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;

            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());

            TextWriter.WriteElementString("Result", (Result == true) ? "1" : "0");

            TextWriter.WriteEndElement();

            TextWriter.Close();

            XmlContent = SWriter.ToString();
            Valid = true;
        }

        /// <summary>
        /// Parses the message received from FacsModule
        /// </summary>
        public override void Parse()
        {
            string test = "";
            // Cleared first, so a failed GetElement call leaves the message invalid and Result at
            // whatever was last assigned.
            Valid = false;

            GetElement("FACTS_LoadINIVarsResult", ref test);    // parse the root node
            // Overwrites the MsgId given to the constructor with the one from the received
            // content.
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
    }

    #endregion // XmlMsgLoadINIVarsResult

    #region XmlMsgUserLogon

    /// <summary>
    /// This class implements the FACTS_UserLogon message.
    /// </summary>
    public class XmlMsgUserLogon : XmlMsgBase
    {
        // members
        private string userName;
        /// <summary>
        /// Held as received in the message; Parse does no conversion on it.
        /// </summary>
        private string password;

        public XmlMsgUserLogon(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_UserLogon";
            Valid = false;
        }

        // functions
        public override void Parse()
        {
            string test = "";
            Valid = false;
            // The elements are read in order after the root check. Valid becomes true only if none
            // of the GetElement calls throws.
            GetElement("FACTS_UserLogon", ref test);    // parse the root node
            GetElement("UserName", ref userName);
            GetElement("Password", ref	password);

            Valid = true;
        }
        public string UserName
        {
            get { return userName; }
        }
        /// <summary>
        /// Returns the password exactly as Parse read it from the message.
        /// </summary>
        public string PassWord
        {
            get { return password; } 
        }

    }

    #endregion // XmlMsgUserLogon

    #region XmlMsgNeedParamWnd

    /// <summary>
    /// This class implements the FACTS_ModuleNeedParamWnd message.
    /// </summary>
    public class XmlMsgNeedParamWnd : XmlMsgBase
    {
        // functions
        public XmlMsgNeedParamWnd()
        {
            XmlDocType = "FACTS_ModuleNeedParamWnd";
            // Macro stays null until Parse runs, and the message is invalid until then.
            Valid = false;
        }
        /// <summary>
        /// Builds the outgoing message right away, so it is valid when the constructor returns.
        /// </summary>
        public XmlMsgNeedParamWnd(string macroName)
        {
            XmlDocType = "FACTS_ModuleNeedParamWnd";
            Macro = macroName;
            CreateXMLContent();
        }

        /// <summary>
        /// Can be called again after Macro changes to rebuild XmlContent. Valid is false while the
        /// content is rebuilt.
        /// </summary>
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;

            TextWriter.WriteStartElement(XmlDocType);

            // Macro is written with normal escaping. A null Macro gives an element with no
            // content.
            TextWriter.WriteElementString("Macro", Macro);
            TextWriter.WriteEndElement();

            TextWriter.Close();

            XmlContent = SWriter.ToString();
            Valid = true;
        }
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleNeedParamWnd", ref test);    // parse the root node
            GetElement("Macro", ref Macro);

            Valid = true;
        }
        
        public string GetMacro()
        {
            return Macro;
        }

        /// <summary>
        /// Set either by the string constructor or by Parse.
        /// </summary>
        string Macro;
    }

    #endregion // XmlMsgNeedParamWnd

    #region XmlMsgNeedParamWndResult
    /// <summary>
    /// This class implements the FACTS_ModuleNeedParamWndResult result message
    /// </summary>
    public class XmlMsgNeedParamWndResult : XmlMsgResult
    { 
        /// <summary>
        /// This constructor is called to create the message to sent to FacsServer
        /// </summary>
        /// <param name="pMsgId">the message id</param>
        /// <param name="pSender">the sender</param>
        /// <param name="pResult">the result of NeedParamWnd</param>
        /// <param name="pIsScriptMacro">is script macro</param>
        public XmlMsgNeedParamWndResult(long pMsgId, string pSender, bool pResult, bool pIsScriptMacro)
            : base(pMsgId, pSender, "")
        {
            Valid = false;
            XmlDocType = "FACTS_ModuleNeedParamWndResult";

            Result = pResult;
            // ScriptMacro uses the same "1"/"0" encoding as Result.
            IsScriptMacro = pIsScriptMacro;
            
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;

            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());

            TextWriter.WriteElementString("Result", (Result == true) ? "1" : "0");
            TextWriter.WriteElementString("ScriptMacro", (IsScriptMacro == true) ? "1" : "0");

            TextWriter.WriteEndElement();

            TextWriter.Close();

            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// This constructor is called when the message was received from
        /// FacsModule, see LabWin.cs - StateConnecting.
        /// </summary>
        public XmlMsgNeedParamWndResult()
            : base()
        {
            // Fields keep their defaults (false) until Parse runs.
            Valid = false;
            XmlDocType = "FACTS_ModuleNeedParamWndResult";
        }
        // functions
        public override void Parse()
        {
            string test = "";
            Valid = false;

            GetElement("FACTS_ModuleNeedParamWndResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            // Read in the same order it is written in the constructor.
            GetElement("ScriptMacro", ref IsScriptMacro);

            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }

        public bool GetIsScriptMacro()
        {
            return IsScriptMacro;
        }
        // members
        bool Result;
        bool IsScriptMacro;
    }

    #endregion // XmlMsgNeedParamWndResult

    #region XmlMsgOpenParamWnd

    /// <summary>
    /// This class implements the FACTS_ModuleOpenParamWnd message
    /// </summary>
    public class XmlMsgOpenParamWnd : XmlMsgBase
    {
        // functions
        public XmlMsgOpenParamWnd(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleOpenParamWnd";
            Valid = false;
        }

        /// <summary>
        /// Builds the outgoing message immediately. Parameter is stored as given and converted
        /// with ConvertStringToParameterString when the XML is written.
        /// </summary>
        public XmlMsgOpenParamWnd(string parent, string macroName, string parameter, long duration)
        {
            XmlDocType = "FACTS_ModuleOpenParamWnd";
            Parent = parent;
            MacroName = macroName;
            Parameter = parameter;
            Duration = duration;
            Valid = false;
            CreateXMLContent();
        }

        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;

            TextWriter.WriteStartElement(XmlDocType);

            TextWriter.WriteElementString("Parent", Parent);
            TextWriter.WriteElementString("Macro", MacroName);
            // An empty Parameter is written as an explicit tag pair. Any other value is converted
            // and escaped normally. Null does not match "" and goes to WriteElementString.
            if (Parameter == "")
                TextWriter.WriteRaw("<Parameter></Parameter>");
            else
                TextWriter.WriteElementString("Parameter", XmlMsgBase.ConvertStringToParameterString(Parameter));
            // Duration is written as a decimal long and read back by Parse through GetElement into
            // a long.
            TextWriter.WriteElementString("Duration", Duration.ToString());
            TextWriter.WriteEndElement();

            TextWriter.Close();

            XmlContent = SWriter.ToString();
            Valid = true;
        }
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleOpenParamWnd", ref test);    // parse the root node
            GetElement("Parent", ref Parent);
            GetElement("Macro", ref MacroName);
            // The raw element text is read first and then converted in place, so GetParameter
            // returns the converted form, not the wire text.
            GetElement("Parameter", ref Parameter);
            XmlMsgBase.ConvertParameterStringToString(ref Parameter);
            GetElement("Duration", ref Duration);

            Valid = true;
        }

        public string GetParent()
        {
            return Parent;
        }
        public string GetMacro()
        {
            return MacroName;
        }
        public string GetParameter()
        {
            return Parameter;
        }
        public long GetDuration()
        {
            return Duration;
        }
        string Parent;
        string MacroName;
        string Parameter;
        long Duration;
    }

    #endregion // XmlMsgOpenParamWnd

    #region XmlMsgOpenParamWndResult

    /// <summary>
    /// This class implements the FACTS_ModuleOpenParamWndResult result message.
    /// </summary>
    public class XmlMsgOpenParamWndResult : XmlMsgResult
    {
        // members
        bool Result;
        string MacroName;
        string Parameter;
        long Duration;

        // functions

        /// <summary>
        /// This constructor is called to create the message in order to send to module
        /// </summary>
        /// <param name="pMsgId">the message id</param>
        /// <param name="pSender">the sender</param>
        /// <param name="pResult">the result of opening the parameter window</param>
        /// <param name="pMacroName">the macro name</param>
        /// <param name="pParameter">the parameter</param>
        /// <param name="pDuration">the duration</param>
        public XmlMsgOpenParamWndResult(long pMsgId, string pSender, bool pResult, string pMacroName,
            string pParameter, long pDuration)
            : base(pMsgId, pSender, "")
        {
            Valid = false;
            XmlDocType = "FACTS_ModuleOpenParamWndResult";

            Result = pResult;
            MacroName = pMacroName;
            // The parameter is converted before it is stored, so the field and the XML hold the
            // wire form. Parse applies the reverse conversion on the receiving side.
            XmlMsgBase.ConvertStringToParameterString(ref pParameter);
            Parameter = pParameter;
            Duration = pDuration;

            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;

            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());

            TextWriter.WriteElementString("Result", (Result == true) ? "1" : "0");
            TextWriter.WriteElementString("Macro", MacroName);
            // This compares the already converted value, so it tests whether the converted string
            // is empty.
            if (Parameter == "")
                TextWriter.WriteRaw("<Parameter></Parameter>");
            else
                TextWriter.WriteElementString("Parameter", Parameter);
            TextWriter.WriteElementString("Duration", Duration.ToString());
            
            TextWriter.WriteEndElement();

            TextWriter.Close();

            XmlContent = SWriter.ToString();
            Valid = true;
        }

        /// <summary>
        /// This constructor is called when the message was received from
        /// FacsModule
        /// </summary>
        public XmlMsgOpenParamWndResult()
            : base()
        {
            // Fields stay at their defaults until Parse runs.
            Valid = false;
            XmlDocType = "FACTS_ModuleOpenParamWndResult";
        }
        
        // functions
        public override void Parse()
        {
            string test = "";
            Valid = false;

            GetElement("FACTS_ModuleOpenParamWndResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            GetElement("Macro", ref MacroName);
            GetElement("Parameter", ref Parameter);
            // Converted back right after reading, so GetParameter returns the unconverted text.
            XmlMsgBase.ConvertParameterStringToString(ref Parameter);
            GetElement("Duration", ref Duration);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
        public string GetMacroName()
        {
            return MacroName;
        }
        public string GetParameter()
        {
            return Parameter;
        }
        public long GetDuration()
        {
            return Duration;
        }
    }

    #endregion // XmlMsgOpenParamWndResult

    #region XmlMsgDuplicateNode

    /// <summary>
    /// This class implements the FACTS_ModuleDuplicateNode message.
    /// </summary>
    public class XmlMsgDuplicateNode : XmlMsgBase
    {
        public XmlMsgDuplicateNode(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleDuplicateNode";
            Valid = false;
        }
        // functions
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleDuplicateNode", ref test);    // parse the root node
            GetElement("Macro", ref MacroName);
            GetElement("Parameter", ref Parameter);
            // Received Parameter text is converted in place before it is exposed through
            // GetParameter.
            XmlMsgBase.ConvertParameterStringToString(ref Parameter);
            Valid = true;
        }
        public string GetMacro()
        {
            return MacroName;
        }

        public string GetParameter()
        {
            return Parameter;
        }

        private string MacroName;
        private string Parameter;
    }
    #endregion // XmlMsgDuplicateNode

    #region XmlMsgDuplicateNodeResult

    /// <summary>
    /// This class implements the FACTS_ModuleDuplicateNodeResult result message.
    /// </summary>
    public class XmlMsgDuplicateNodeResult : XmlMsgResult
    {
        // members
        bool Result;
        string MacroName;
        string Parameter;
        string Message;

        // functions
        /// <summary>
        /// This constructor is called to create the message in order to send to FacsServer
        /// </summary>
        /// <param name="pMsgId">the message id</param>
        /// <param name="pSender">the sender</param>
        /// <param name="pResult">the result of duplicating the node</param>
        /// <param name="pMacroName">the macro name</param>
        /// <param name="pParameter">the parameter</param>
        /// <param name="pMessage">the message text</param>
        public XmlMsgDuplicateNodeResult(long pMsgId, string pSender, bool pResult, string pMacroName,
            string pParameter, string pMessage)
            : base(pMsgId, pSender, "")
        {
            Valid = false;
            XmlDocType = "FACTS_ModuleDuplicateNodeResult";

            Result = pResult;
            MacroName = pMacroName;
            // Stored unconverted. Conversion is applied only when writing, unlike
            // XmlMsgOpenParamWndResult, which stores the converted form.
            Parameter = pParameter;
            Message = pMessage;

            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;

            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());

            TextWriter.WriteElementString("Result", (Result == true) ? "1" : "0");
            TextWriter.WriteElementString("Macro", MacroName);
            // The empty check runs on the unconverted value.
            if (Parameter == "")
                TextWriter.WriteRaw("<Parameter></Parameter>");
            else
                TextWriter.WriteElementString("Parameter", XmlMsgBase.ConvertStringToParameterString(Parameter));
            // The same explicit-tag-pair rule as Parameter: an empty Message still appears as an
            // element.
            if (Message == "")
                TextWriter.WriteRaw("<Message></Message>");
            else
                TextWriter.WriteElementString("Message", Message);

            TextWriter.WriteEndElement();

            TextWriter.Close();

            XmlContent = SWriter.ToString();
            Valid = true;
        }
    }

    #endregion XmlMsgDuplicateNodeResult

    #region XmlMsgDeleteNode

    /// <summary>
    /// This class implements the FACTS_ModuleDeleteNode message.
    /// </summary>
    public class XmlMsgDeleteNode : XmlMsgBase
    {
        public XmlMsgDeleteNode(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleDeleteNode";
            Valid = false;
        }
        // functions
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleDeleteNode", ref test);    // parse the root node
            GetElement("Macro", ref MacroName);
            GetElement("Parameter", ref Parameter);
            // As in XmlMsgDuplicateNode, the parameter is converted after reading so callers see
            // the unconverted text.
            XmlMsgBase.ConvertParameterStringToString(ref Parameter);
            Valid = true;
        }
        public string GetMacro()
        {
            return MacroName;
        }

        public string GetParameter()
        {
            return Parameter;
        }

        private string MacroName;
        private string Parameter;
    }

    #endregion // XmlMsgDeleteNode

    #region XmlMsgDeleteNodeResult

    /// <summary>
    /// This class implements the FACTS_ModuleDeleteNodeResult result message.
    /// </summary>
    public class XmlMsgDeleteNodeResult : XmlMsgResult
    {
        // members
        bool Result;
        string Message;

        // functions
        /// <summary>
        /// This constructor is called to create the message in order to send to FacsServer
        /// </summary>
        /// <param name="pMsgId">MsgId</param>
        /// <param name="pSender">Sender</param>
        /// <param name="pResult">Result</param>
        /// <param name="pMessage">Message</param>
        public XmlMsgDeleteNodeResult(long pMsgId, string pSender, bool pResult, string pMessage)
            : base(pMsgId, pSender, "")
        {
            Valid = false;
            XmlDocType = "FACTS_ModuleDeleteNodeResult";

            Result = pResult;
            Message = pMessage;

            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;

            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());

            TextWriter.WriteElementString("Result", (Result == true) ? "1" : "0");
            // An empty Message is written as an explicit tag pair so the element is always
            // present.
            if (Message == "")
                TextWriter.WriteRaw("<Message></Message>");
            else
                TextWriter.WriteElementString("Message", Message);

            TextWriter.WriteEndElement();

            TextWriter.Close();

            XmlContent = SWriter.ToString();
            Valid = true;
        }
    }

    #endregion XmlMsgDeleteNodeResult

    #region XmlMsgCarrierHasBeenMoved

    /// <summary>
    /// This class implements the FACTS_CarrierHasBeenMoved message.
    /// </summary>
    public class XmlMsgCarrierHasBeenMoved : XmlMsgBase
    {
        /// <summary>
        /// Filled only by Parse. If Parse fails partway, fields assigned before the failure keep
        /// their new values.
        /// </summary>
        private int SourceGrid;
        private int DestGrid;
        private string MacroName;
        private string Parameter;

        public XmlMsgCarrierHasBeenMoved(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_CarrierHasBeenMoved";
            Valid = false;
        }
        // functions
        public override void Parse()
        {
            // Unlike the other messages, this one uses XmlDocument and XPath instead of
            // GetElement.
            Valid = false;
            
            // build the xmldocument
 		    XmlDocument document = new XmlDocument();
            // LoadXml runs outside the try, so malformed content throws to the caller instead of
            // just leaving Valid false.
            document.LoadXml(XmlContent);
            // If the root name is anything else, nothing is read and Valid stays false.
            if (0 == document.DocumentElement.Name.CompareTo("FACTS_CarrierHasBeenMoved"))
            {
                // Any missing node (null SelectSingleNode result), non-numeric Grid text or Int32
                // overflow throws inside this block. The empty catch swallows it and Valid stays
                // false. For example, Grid text "12" gives 12, while "12.5" or "abc" makes the
                // message invalid.
                try
                {
                    // "//" matches the first Source/Grid anywhere in the document, not only
                    // directly under the root.
                    SourceGrid = Convert.ToInt32(document.SelectSingleNode("//Source/Grid").InnerText);
                    DestGrid = Convert.ToInt32(document.SelectSingleNode("//Destination/Grid").InnerText);
                    MacroName = document.SelectSingleNode("//Macro").InnerText;
                    // Converted the same way as the Parameter in the other received messages.
                    Parameter = XmlMsgBase.ConvertParameterStringToString(document.SelectSingleNode("//Parameter").InnerText);
                    // Reached only when all four fields were read without an exception.
                    Valid = true;
                }
                catch { }
            }
        }

        public int GetSrcGrid()
        {
            return SourceGrid;
        }

        public int GetDestGrid()
        {
            return DestGrid;
        }

        public string GetMacro()
        {
            return MacroName;
        }

        public string GetParameter()
        {
            return Parameter;
        }


    }

    #endregion // XmlMsgCarrierHasBeenMoved

}

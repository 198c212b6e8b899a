/*
 * Defines the XML body of each FACTS message a driver sends or receives; each class pairs one root
 * document type with a few child elements. Most classes follow one pattern. A constructor taking
 * values stores them and calls CreateXMLContent, which writes indented XML into XmlContent. A
 * constructor taking pContent hands the raw text to the base and leaves Valid false until Parse
 * reads it back through GetElement. Abstract bases keep one element layout for groups that differ
 * only in root name, such as the bool, string and int result replies.
 */
using System;
using System.Collections;
using System.Xml;

namespace EvoInstrument
{
    // FACTS messages between EVOware and its instrument drivers, written like the message
    // classes of FacsModuleMessages.cs: build the XML from the values, or parse it back.

    #region XmlMsgCommandBase
    // Shared by the messages below, which differ only in their document type.
    public abstract class XmlMsgCommandBase : XmlMsgBase
    {
        /// <summary>
        /// Builds the message at once; its content is just the empty root element, for example
        /// &lt;FACTS_Initialize /&gt; for XmlMsgInitialize.
        /// </summary>
        protected XmlMsgCommandBase(string docType)
        {
            XmlDocType = docType;
            CreateXMLContent();
        }
        /// <summary>
        /// Received form. XmlDocType is assigned only after base(pContent) returns, so the base
        /// constructor runs before the document type is known; Valid stays false until Parse runs.
        /// </summary>
        protected XmlMsgCommandBase(string docType, string pContent)
            : base(pContent)
        {
            XmlDocType = docType;
            Valid = false;
        }
        /// <summary>
        /// Valid is cleared first, so an exception from the writer leaves the message marked
        /// invalid rather than holding stale content.
        /// </summary>
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// These messages carry no fields, so parsing only looks for the root. Valid becomes true
        /// only if GetElement returns without throwing.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement(XmlDocType, ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgCommandBase

    #region XmlMsgInitialize
    /// <summary>
    /// Has only the building constructor, so instances always hold ready content with root
    /// FACTS_Initialize.
    /// </summary>
    public class XmlMsgInitialize : XmlMsgCommandBase
    {
        public XmlMsgInitialize()
            : base("FACTS_Initialize")
        {
        }
    }
    #endregion // XmlMsgInitialize

    #region XmlMsgIsInitialized
    /// <summary>
    /// Building form only, with root FACTS_IsInitialized; the reply type further down appends
    /// Result to that name.
    /// </summary>
    public class XmlMsgIsInitialized : XmlMsgCommandBase
    {
        public XmlMsgIsInitialized()
            : base("FACTS_IsInitialized")
        {
        }
    }
    #endregion // XmlMsgIsInitialized

    #region XmlMsgIsShutdown
    /// <summary>
    /// Building form only, with root FACTS_IsShutdown.
    /// </summary>
    public class XmlMsgIsShutdown : XmlMsgCommandBase
    {
        public XmlMsgIsShutdown()
            : base("FACTS_IsShutdown")
        {
        }
    }
    #endregion // XmlMsgIsShutdown

    #region XmlMsgAskForRegister
    /// <summary>
    /// Building form only, with root FACTS_ModuleAskForRegister.
    /// </summary>
    public class XmlMsgAskForRegister : XmlMsgCommandBase
    {
        public XmlMsgAskForRegister()
            : base("FACTS_ModuleAskForRegister")
        {
        }
    }
    #endregion // XmlMsgAskForRegister

    #region XmlMsgShutdown
    /// <summary>
    /// Received form only: it takes raw text and expects the root FACTS_Shutdown when parsed.
    /// </summary>
    public class XmlMsgShutdown : XmlMsgCommandBase
    {
        public XmlMsgShutdown(string pContent)
            : base("FACTS_Shutdown", pContent)
        {
        }
    }
    #endregion // XmlMsgShutdown

    #region XmlMsgHaltMacro
    /// <summary>
    /// Received form only; the root it parses is FACTS_NotHalt.
    /// </summary>
    public class XmlMsgHaltMacro : XmlMsgCommandBase
    {
        public XmlMsgHaltMacro(string pContent)
            : base("FACTS_NotHalt", pContent)
        {
        }
    }
    #endregion // XmlMsgHaltMacro

    #region XmlMsgTimeout
    /// <summary>
    /// Received form only, with root FACTS_Timeout.
    /// </summary>
    public class XmlMsgTimeout : XmlMsgCommandBase
    {
        public XmlMsgTimeout(string pContent)
            : base("FACTS_Timeout", pContent)
        {
        }
    }
    #endregion // XmlMsgTimeout

    #region XmlMsgAskForDisconnect
    /// <summary>
    /// Received form only. Its root name has no FACTS_ prefix, so the text must use exactly
    /// AskForDisconnect as the root.
    /// </summary>
    public class XmlMsgAskForDisconnect : XmlMsgCommandBase
    {
        public XmlMsgAskForDisconnect(string pContent)
            : base("AskForDisconnect", pContent)
        {
        }
    }
    #endregion // XmlMsgAskForDisconnect

    #region XmlMsgGetAbout
    /// <summary>
    /// Received form only, with root FACTS_GetAbout.
    /// </summary>
    public class XmlMsgGetAbout : XmlMsgCommandBase
    {
        public XmlMsgGetAbout(string pContent)
            : base("FACTS_GetAbout", pContent)
        {
        }
    }
    #endregion // XmlMsgGetAbout

    #region XmlMsgReadConfiguration
    /// <summary>
    /// Received form only, with root FACTS_ModuleReadConfiguration.
    /// </summary>
    public class XmlMsgReadConfiguration : XmlMsgCommandBase
    {
        public XmlMsgReadConfiguration(string pContent)
            : base("FACTS_ModuleReadConfiguration", pContent)
        {
        }
    }
    #endregion // XmlMsgReadConfiguration

    #region XmlMsgWriteConfiguration
    /// <summary>
    /// Has a Content element, unlike the empty command messages. Only a parameterless constructor
    /// exists, which leaves the message invalid with an empty FileContent.
    /// </summary>
    public class XmlMsgWriteConfiguration : XmlMsgBase
    {
        /// <summary>
        /// Within this class only Parse assigns FileContent, from the Content element;
        /// GetFileContent returns it.
        /// </summary>
        string FileContent = "";
        public XmlMsgWriteConfiguration()
        {
            XmlDocType = "FACTS_ModuleWriteConfiguration";
            Valid = false;
        }
        /// <summary>
        /// Writes FileContent as the single Content child of the root. On a freshly built instance
        /// this is the empty string.
        /// </summary>
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Content", FileContent);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Checks for the root first and then reads Content. A Parse that throws leaves Valid false
        /// and any fields read before the failure already changed.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleWriteConfiguration", ref test);    // parse the root node
            GetElement("Content", ref FileContent);
            Valid = true;
        }
        public string GetFileContent()
        {
            return FileContent;
        }
    }
    #endregion // XmlMsgWriteConfiguration

    #region XmlMsgGetProfileString
    /// <summary>
    /// Usable in both directions: pContent for received text, or section, key and default values to
    /// build one.
    /// </summary>
    public class XmlMsgGetProfileString : XmlMsgBase
    {
        string Section = "";
        string Key = "";
        string Default = "";
        /// <summary>
        /// Received form: Section, Key and Default stay empty strings until Parse fills them.
        /// </summary>
        public XmlMsgGetProfileString(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleGetProfileString";
            Valid = false;
        }
        /// <summary>
        /// Building form. For section Module, key CallName and default X, the content is the root
        /// FACTS_ModuleGetProfileString holding Section Module, Key CallName and Default X,
        /// indented over several lines.
        /// </summary>
        public XmlMsgGetProfileString(string pSection, string pKey, string pDefault)
        {
            XmlDocType = "FACTS_ModuleGetProfileString";
            Section = pSection;
            Key = pKey;
            Default = pDefault;
            CreateXMLContent();
        }
        /// <summary>
        /// The child elements are written in the order Section, Key, Default; Parse looks each one
        /// up by name.
        /// </summary>
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Section", Section);
            TextWriter.WriteElementString("Key", Key);
            TextWriter.WriteElementString("Default", Default);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Reads the three fields by element name after checking the root; the getters below return
        /// what was read.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleGetProfileString", ref test);    // parse the root node
            GetElement("Section", ref Section);
            GetElement("Key", ref Key);
            GetElement("Default", ref Default);
            Valid = true;
        }
        public string GetSection()
        {
            return Section;
        }
        public string GetKey()
        {
            return Key;
        }
        public string GetDefault()
        {
            return Default;
        }
    }
    #endregion // XmlMsgGetProfileString

    #region XmlMsgWriteProfileString
    /// <summary>
    /// Same layout as XmlMsgGetProfileString, but with a Value element in place of Default.
    /// </summary>
    public class XmlMsgWriteProfileString : XmlMsgBase
    {
        string Section = "";
        string Key = "";
        string Value = "";
        /// <summary>
        /// Received form: the fields stay empty until Parse.
        /// </summary>
        public XmlMsgWriteProfileString(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleWriteProfileString";
            Valid = false;
        }
        /// <summary>
        /// Building form: stores the three values and writes them at once.
        /// </summary>
        public XmlMsgWriteProfileString(string pSection, string pKey, string pValue)
        {
            XmlDocType = "FACTS_ModuleWriteProfileString";
            Section = pSection;
            Key = pKey;
            Value = pValue;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Section", Section);
            TextWriter.WriteElementString("Key", Key);
            TextWriter.WriteElementString("Value", Value);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Reads Section, Key and Value by name after the root check.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleWriteProfileString", ref test);    // parse the root node
            GetElement("Section", ref Section);
            GetElement("Key", ref Key);
            GetElement("Value", ref Value);
            Valid = true;
        }
        public string GetSection()
        {
            return Section;
        }
        public string GetKey()
        {
            return Key;
        }
        public string GetValue()
        {
            return Value;
        }
    }
    #endregion // XmlMsgWriteProfileString

    #region XmlMsgMacroParameterBase
    // Shared by the messages below, which differ only in their document type.
    public abstract class XmlMsgMacroParameterBase : XmlMsgBase
    {
        /// <summary>
        /// Macro and Parameter are private here, so the three subclasses reach them only through
        /// the constructors and the getters.
        /// </summary>
        string Macro = "";
        string Parameter = "";
        /// <summary>
        /// Received form for every subclass; the subclass passes its own document type.
        /// </summary>
        protected XmlMsgMacroParameterBase(string docType, string pContent)
            : base(pContent)
        {
            XmlDocType = docType;
            Valid = false;
        }
        /// <summary>
        /// Building form: the content holds a Macro and a Parameter element under the subclass's
        /// root.
        /// </summary>
        protected XmlMsgMacroParameterBase(string docType, string pMacro, string pParameter)
        {
            XmlDocType = docType;
            Macro = pMacro;
            Parameter = pParameter;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Macro", Macro);
            TextWriter.WriteElementString("Parameter", Parameter);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Uses XmlDocType as the root name, so this single Parse serves all three subclasses.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement(XmlDocType, ref test);    // parse the root node
            GetElement("Macro", ref Macro);
            GetElement("Parameter", ref Parameter);
            Valid = true;
        }
        public string GetMacro()
        {
            return Macro;
        }
        public string GetParameter()
        {
            return Parameter;
        }
    }
    #endregion // XmlMsgMacroParameterBase

    #region XmlMsgCheckDialogParam
    /// <summary>
    /// Root FACTS_ModuleCheckDlgParam; the reply type further down uses the same name with Result
    /// appended.
    /// </summary>
    public class XmlMsgCheckDialogParam : XmlMsgMacroParameterBase
    {
        public XmlMsgCheckDialogParam(string pContent)
            : base("FACTS_ModuleCheckDlgParam", pContent)
        {
        }

        public XmlMsgCheckDialogParam(string pMacro, string pParameter)
            : base("FACTS_ModuleCheckDlgParam", pMacro, pParameter)
        {
        }
    }
    #endregion // XmlMsgCheckDialogParam

    #region XmlMsgGetDialogFormat
    /// <summary>
    /// Root FACTS_ModuleGetDialogFormat, with the same Macro and Parameter fields as its siblings.
    /// </summary>
    public class XmlMsgGetDialogFormat : XmlMsgMacroParameterBase
    {
        public XmlMsgGetDialogFormat(string pContent)
            : base("FACTS_ModuleGetDialogFormat", pContent)
        {
        }

        public XmlMsgGetDialogFormat(string pMacro, string pParameter)
            : base("FACTS_ModuleGetDialogFormat", pMacro, pParameter)
        {
        }
    }
    #endregion // XmlMsgGetDialogFormat

    #region XmlMsgGetExpectedMacroRuntime
    /// <summary>
    /// Its root, FACTS_ModuleGetDuration, differs from the class name; the matching reply is
    /// FACTS_ModuleGetDurationResult.
    /// </summary>
    public class XmlMsgGetExpectedMacroRuntime : XmlMsgMacroParameterBase
    {
        public XmlMsgGetExpectedMacroRuntime(string pContent)
            : base("FACTS_ModuleGetDuration", pContent)
        {
        }

        public XmlMsgGetExpectedMacroRuntime(string pMacro, string pParameter)
            : base("FACTS_ModuleGetDuration", pMacro, pParameter)
        {
        }
    }
    #endregion // XmlMsgGetExpectedMacroRuntime

    #region XmlMsgDFExecute
    /// <summary>
    /// The parameterless constructor is the received form, filled by Parse; the string constructor
    /// builds the message at once.
    /// </summary>
    public class XmlMsgDFExecute : XmlMsgBase
    {
        string ExeString = "";
        public XmlMsgDFExecute()
        {
            XmlDocType = "FACTS_DFExecute";
            Valid = false;
        }
        /// <summary>
        /// Building form: pExeString goes into one ExecutionString element.
        /// </summary>
        public XmlMsgDFExecute(string pExeString)
        {
            XmlDocType = "FACTS_DFExecute";
            ExeString = pExeString;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("ExecutionString", ExeString);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Reads ExecutionString into ExeString; GetExeStirng returns it.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_DFExecute", ref test);    // parse the root node
            GetElement("ExecutionString", ref ExeString);
            Valid = true;
        }
        public string GetExeStirng()
        {
            return ExeString;
        }
    }
    #endregion // XmlMsgDFExecute

    #region XmlMsgRobotExecute
    /// <summary>
    /// Building form only: the command text goes into a Command element under FACTS_RobotExecute.
    /// </summary>
    public class XmlMsgRobotExecute : XmlMsgBase
    {
        string Command = "";
        public XmlMsgRobotExecute(string pCommand)
        {
            XmlDocType = "FACTS_RobotExecute";
            Command = pCommand;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Command", Command);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Parse is present even though every instance is built with a command; it refills Command
        /// from the XML.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_RobotExecute", ref test);    // parse the root node
            GetElement("Command", ref Command);
            Valid = true;
        }
        public string GetCommand()
        {
            return Command;
        }
    }
    #endregion // XmlMsgRobotExecute

    #region XmlMsgRobotSetSlot
    /// <summary>
    /// Building form only, with Object, Slot and Value written in that order. No getters are
    /// declared here for the parsed fields.
    /// </summary>
    public class XmlMsgRobotSetSlot : XmlMsgBase
    {
        string Object = "";
        string Slot = "";
        string Value = "";
        public XmlMsgRobotSetSlot(string pObject, string pSlot, string pValue)
        {
            XmlDocType = "FACTS_RobotSetSlot";
            Object = pObject;
            Slot = pSlot;
            Value = pValue;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Object", Object);
            TextWriter.WriteElementString("Slot", Slot);
            TextWriter.WriteElementString("Value", Value);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_RobotSetSlot", ref test);    // parse the root node
            GetElement("Object", ref Object);
            GetElement("Slot", ref Slot);
            GetElement("Value", ref Value);
            Valid = true;
        }
    }
    #endregion // XmlMsgRobotSetSlot

    #region XmlMsgRobotGetSlot
    /// <summary>
    /// The same layout as XmlMsgRobotSetSlot, without a Value element.
    /// </summary>
    public class XmlMsgRobotGetSlot : XmlMsgBase
    {
        string Object = "";
        string Slot = "";
        public XmlMsgRobotGetSlot(string pObject, string pSlot)
        {
            XmlDocType = "FACTS_RobotGetSlot";
            Object = pObject;
            Slot = pSlot;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Object", Object);
            TextWriter.WriteElementString("Slot", Slot);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_RobotGetSlot", ref test);    // parse the root node
            GetElement("Object", ref Object);
            GetElement("Slot", ref Slot);
            Valid = true;
        }
    }
    #endregion // XmlMsgRobotGetSlot

    #region XmlMsgRobotDelete
    /// <summary>
    /// Carries just one Object element under FACTS_RobotDelete.
    /// </summary>
    public class XmlMsgRobotDelete : XmlMsgBase
    {
        string Object = "";
        public XmlMsgRobotDelete(string pObject)
        {
            XmlDocType = "FACTS_RobotDelete";
            Object = pObject;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Object", Object);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_RobotDelete", ref test);    // parse the root node
            GetElement("Object", ref Object);
            Valid = true;
        }
    }
    #endregion // XmlMsgRobotDelete

    #region XmlMsgToolRobotBase
    // Shared by the messages below, which differ only in their document type.
    public abstract class XmlMsgToolRobotBase : XmlMsgToolBase
    {
        /// <summary>
        /// Robot, Object and Duration are not declared here but inherited from XmlMsgToolBase, so
        /// this base and the location base below fill the same fields.
        /// </summary>
        protected XmlMsgToolRobotBase(string docType, string pContent)
            : base(pContent)
        {
            XmlDocType = docType;
            Valid = false;
        }
        /// <summary>
        /// Building form: stores the robot, object and duration, then writes them at once.
        /// </summary>
        protected XmlMsgToolRobotBase(string docType, string pRobot, string pObject, long pDuration)
        {
            XmlDocType = docType;
            Robot = pRobot;
            Object = pObject;
            Duration = pDuration;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Robot", Robot);
            TextWriter.WriteElementString("Object", Object);
            // Duration is written as text with long.ToString, and Parse reads it back through the
            // long overload of GetElement.
            TextWriter.WriteElementString("Duration", Duration.ToString());
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Uses XmlDocType as the root name, so one Parse serves both subclasses.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement(XmlDocType, ref test);    // parse the root node
            GetElement("Robot", ref Robot);
            GetElement("Object", ref Object);
            GetElement("Duration", ref Duration);
            Valid = true;
        }
    }
    #endregion // XmlMsgToolRobotBase

    #region XmlMsgToolWork
    /// <summary>
    /// Root FACTS_ToolWork; the int reply type below appends Result to this name.
    /// </summary>
    public class XmlMsgToolWork : XmlMsgToolRobotBase
    {
        public XmlMsgToolWork(string pContent)
            : base("FACTS_ToolWork", pContent)
        {
        }

        public XmlMsgToolWork(string pRobot, string pObject, long pDuration)
            : base("FACTS_ToolWork", pRobot, pObject, pDuration)
        {
        }
    }
    #endregion // XmlMsgToolWork

    #region XmlMsgToolWaitForReady
    /// <summary>
    /// Root FACTS_ToolWaitForReady, with the same robot, object and duration layout as
    /// XmlMsgToolWork.
    /// </summary>
    public class XmlMsgToolWaitForReady : XmlMsgToolRobotBase
    {
        public XmlMsgToolWaitForReady(string pContent)
            : base("FACTS_ToolWaitForReady", pContent)
        {
        }

        public XmlMsgToolWaitForReady(string pRobot, string pObject, long pDuration)
            : base("FACTS_ToolWaitForReady", pRobot, pObject, pDuration)
        {
        }
    }
    #endregion // XmlMsgToolWaitForReady

    #region XmlMsgToolCommandBase
    // Shared by the messages below, which differ only in their document type.
    public abstract class XmlMsgToolCommandBase : XmlMsgToolBase
    {
        /// <summary>
        /// Command is declared here, while Duration is inherited; this layout writes no Robot or
        /// Object element.
        /// </summary>
        string Command = "";
        protected XmlMsgToolCommandBase(string docType, string pContent)
            : base(pContent)
        {
            XmlDocType = docType;
            Valid = false;
        }
        /// <summary>
        /// Building form: stores the command and duration, then writes them.
        /// </summary>
        protected XmlMsgToolCommandBase(string docType, string pCommand, long pDuration)
        {
            XmlDocType = docType;
            Command = pCommand;
            Duration = pDuration;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Command", Command);
            TextWriter.WriteElementString("Duration", Duration.ToString());
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Reads Command and then Duration, after the root named by XmlDocType.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement(XmlDocType, ref test);    // parse the root node
            GetElement("Command", ref Command);
            GetElement("Duration", ref Duration);
            Valid = true;
        }
        public string GetCommand()
        {
            return Command;
        }
    }
    #endregion // XmlMsgToolCommandBase

    #region XmlMsgToolExecute
    /// <summary>
    /// Root FACTS_ToolExecute, using the command and duration layout.
    /// </summary>
    public class XmlMsgToolExecute : XmlMsgToolCommandBase
    {
        public XmlMsgToolExecute(string pContent)
            : base("FACTS_ToolExecute", pContent)
        {
        }

        public XmlMsgToolExecute(string pCommand, long pDuration)
            : base("FACTS_ToolExecute", pCommand, pDuration)
        {
        }
    }
    #endregion // XmlMsgToolExecute

    #region XmlMsgToolRequest
    /// <summary>
    /// Root FACTS_ToolRequest. Its reply type carries a Value next to the int Result.
    /// </summary>
    public class XmlMsgToolRequest : XmlMsgToolCommandBase
    {
        public XmlMsgToolRequest(string pContent)
            : base("FACTS_ToolRequest", pContent)
        {
        }

        public XmlMsgToolRequest(string pCommand, long pDuration)
            : base("FACTS_ToolRequest", pCommand, pDuration)
        {
        }
    }
    #endregion // XmlMsgToolRequest

    #region XmlMsgToolLocationBase
    // Shared by the messages below, which differ only in their document type.
    public abstract class XmlMsgToolLocationBase : XmlMsgToolBase
    {
        /// <summary>
        /// Adds a Location name to the inherited robot, object and duration fields.
        /// </summary>
        string Location = "";
        /// <summary>
        /// Position has no initializer; until the building constructor or Parse sets it, it keeps
        /// the default value of SPoint.
        /// </summary>
        SPoint Position;
        protected XmlMsgToolLocationBase(string docType, string pContent)
            : base(pContent)
        {
            XmlDocType = docType;
            Valid = false;
        }
        /// <summary>
        /// Building form: stores all five values before writing, since CreateXMLContent reads every
        /// one of them.
        /// </summary>
        protected XmlMsgToolLocationBase(string docType, string pRobot, string pObject, long pDuration, string pLocation, SPoint pPosition)
        {
            XmlDocType = docType;
            Robot = pRobot;
            Object = pObject;
            Duration = pDuration;
            Location = pLocation;
            Position = pPosition;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("Robot", Robot);
            TextWriter.WriteElementString("Object", Object);
            TextWriter.WriteElementString("Duration", Duration.ToString());
            TextWriter.WriteElementString("Location", Location);
            // The three coordinates are joined by commas, each formatted with culture: coordinates
            // 1, 2 and 3 give the text 1,2,3.
            TextWriter.WriteElementString("Position", Position.x.ToString(culture) + "," + Position.y.ToString(culture) + "," + Position.z.ToString(culture));
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement(XmlDocType, ref test);    // parse the root node
            GetElement("Robot", ref Robot);
            GetElement("Object", ref Object);
            GetElement("Duration", ref Duration);
            GetElement("Location", ref Location);
            // Position is read through the SPoint overload of GetElement, which has to take apart
            // the comma-joined text written above.
            GetElement("Position", ref Position);
            Valid = true;
        }
        public string GetLocation()
        {
            return Location;
        }
        public SPoint GetPosition()
        {
            return Position;
        }
    }
    #endregion // XmlMsgToolLocationBase

    #region XmlMsgToolPrepareSource
    /// <summary>
    /// Root FACTS_ToolPrepareSource, using the location layout.
    /// </summary>
    public class XmlMsgToolPrepareSource : XmlMsgToolLocationBase
    {
        public XmlMsgToolPrepareSource(string pContent)
            : base("FACTS_ToolPrepareSource", pContent)
        {
        }

        public XmlMsgToolPrepareSource(string pRobot, string pObject, long pDuration, string pLocation, SPoint pPosition)
            : base("FACTS_ToolPrepareSource", pRobot, pObject, pDuration, pLocation, pPosition)
        {
        }
    }
    #endregion // XmlMsgToolPrepareSource

    #region XmlMsgToolPrepareDest
    /// <summary>
    /// Root FACTS_ToolPrepareDest, using the location layout.
    /// </summary>
    public class XmlMsgToolPrepareDest : XmlMsgToolLocationBase
    {
        public XmlMsgToolPrepareDest(string pContent)
            : base("FACTS_ToolPrepareDest", pContent)
        {
        }

        public XmlMsgToolPrepareDest(string pRobot, string pObject, long pDuration, string pLocation, SPoint pPosition)
            : base("FACTS_ToolPrepareDest", pRobot, pObject, pDuration, pLocation, pPosition)
        {
        }
    }
    #endregion // XmlMsgToolPrepareDest

    #region XmlMsgToolFinishSource
    /// <summary>
    /// Root FACTS_ToolFinishSource, using the location layout.
    /// </summary>
    public class XmlMsgToolFinishSource : XmlMsgToolLocationBase
    {
        public XmlMsgToolFinishSource(string pContent)
            : base("FACTS_ToolFinishSource", pContent)
        {
        }

        public XmlMsgToolFinishSource(string pRobot, string pObject, long pDuration, string pLocation, SPoint pPosition)
            : base("FACTS_ToolFinishSource", pRobot, pObject, pDuration, pLocation, pPosition)
        {
        }
    }
    #endregion // XmlMsgToolFinishSource

    #region XmlMsgToolFinishDest
    /// <summary>
    /// Root FACTS_ToolFinishDest, using the location layout.
    /// </summary>
    public class XmlMsgToolFinishDest : XmlMsgToolLocationBase
    {
        public XmlMsgToolFinishDest(string pContent)
            : base("FACTS_ToolFinishDest", pContent)
        {
        }

        public XmlMsgToolFinishDest(string pRobot, string pObject, long pDuration, string pLocation, SPoint pPosition)
            : base("FACTS_ToolFinishDest", pRobot, pObject, pDuration, pLocation, pPosition)
        {
        }
    }
    #endregion // XmlMsgToolFinishDest

    #region XmlMsgBoolResultBase
    // Shared by the messages below, which differ only in their document type.
    public abstract class XmlMsgBoolResultBase : XmlMsgResult
    {
        /// <summary>
        /// The reply's answer. It is written as 1 or 0, and the result stays false until the
        /// building constructor or Parse sets it.
        /// </summary>
        bool Result;
        /// <summary>
        /// Received form: base() is called without an id, and Parse fills the id and result later.
        /// </summary>
        protected XmlMsgBoolResultBase(string docType)
            : base()
        {
            XmlDocType = docType;
            Valid = false;
        }
        /// <summary>
        /// Building form: pMsgId and pSender go to XmlMsgResult, and MsgId is then written as the
        /// MsgID element.
        /// </summary>
        protected XmlMsgBoolResultBase(string docType, long pMsgId, string pSender, bool pResult)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = docType;
            Result = pResult;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            // A true result gives <Result>1</Result>, and false gives <Result>0</Result>.
            TextWriter.WriteElementString("Result", (Result == true) ? "1" : "0");
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement(XmlDocType, ref test);    // parse the root node
            // Parse writes the id into the base field m_MsgId, which the building side writes out
            // through MsgId.
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgBoolResultBase

    #region XmlMsgInitializeResult
    /// <summary>
    /// Root FACTS_InitializeResult, with both a received and a building constructor.
    /// </summary>
    public class XmlMsgInitializeResult : XmlMsgBoolResultBase
    {
        public XmlMsgInitializeResult()
            : base("FACTS_InitializeResult")
        {
        }

        public XmlMsgInitializeResult(long pMsgId, string pSender, bool pResult)
            : base("FACTS_InitializeResult", pMsgId, pSender, pResult)
        {
        }
    }
    #endregion // XmlMsgInitializeResult

    #region XmlMsgIsInitializedResult
    /// <summary>
    /// Root FACTS_IsInitializedResult; the same name as the request with Result appended.
    /// </summary>
    public class XmlMsgIsInitializedResult : XmlMsgBoolResultBase
    {
        public XmlMsgIsInitializedResult()
            : base("FACTS_IsInitializedResult")
        {
        }

        public XmlMsgIsInitializedResult(long pMsgId, string pSender, bool pResult)
            : base("FACTS_IsInitializedResult", pMsgId, pSender, pResult)
        {
        }
    }
    #endregion // XmlMsgIsInitializedResult

    #region XmlMsgShutdownResult
    /// <summary>
    /// Root FACTS_ShutdownResult.
    /// </summary>
    public class XmlMsgShutdownResult : XmlMsgBoolResultBase
    {
        public XmlMsgShutdownResult()
            : base("FACTS_ShutdownResult")
        {
        }

        public XmlMsgShutdownResult(long pMsgId, string pSender, bool pResult)
            : base("FACTS_ShutdownResult", pMsgId, pSender, pResult)
        {
        }
    }
    #endregion // XmlMsgShutdownResult

    #region XmlMsgIsShutdownResult
    /// <summary>
    /// Root FACTS_IsShutdownResult.
    /// </summary>
    public class XmlMsgIsShutdownResult : XmlMsgBoolResultBase
    {
        public XmlMsgIsShutdownResult()
            : base("FACTS_IsShutdownResult")
        {
        }

        public XmlMsgIsShutdownResult(long pMsgId, string pSender, bool pResult)
            : base("FACTS_IsShutdownResult", pMsgId, pSender, pResult)
        {
        }
    }
    #endregion // XmlMsgIsShutdownResult

    #region XmlMsgWriteProfileStringResult
    /// <summary>
    /// Root FACTS_ModuleWriteProfileStringResult; it reports the write only as 1 or 0.
    /// </summary>
    public class XmlMsgWriteProfileStringResult : XmlMsgBoolResultBase
    {
        public XmlMsgWriteProfileStringResult()
            : base("FACTS_ModuleWriteProfileStringResult")
        {
        }

        public XmlMsgWriteProfileStringResult(long pMsgId, string pSender, bool pResult)
            : base("FACTS_ModuleWriteProfileStringResult", pMsgId, pSender, pResult)
        {
        }
    }
    #endregion // XmlMsgWriteProfileStringResult

    #region XmlMsgStringResultBase
    // Shared by the messages below, which differ only in their document type.
    public abstract class XmlMsgStringResultBase : XmlMsgResult
    {
        /// <summary>
        /// The text answer, written unchanged as the Result element; it starts empty on the
        /// received path.
        /// </summary>
        string Result = "";
        protected XmlMsgStringResultBase(string docType)
            : base()
        {
            XmlDocType = docType;
            Valid = false;
        }
        /// <summary>
        /// Building form: the id and sender go to XmlMsgResult, and pResult becomes the Result
        /// text.
        /// </summary>
        protected XmlMsgStringResultBase(string docType, long pMsgId, string pSender, string pResult)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = docType;
            Result = pResult;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            TextWriter.WriteElementString("Result", Result);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Reads MsgID into m_MsgId and then the Result text.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement(XmlDocType, ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public string GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgStringResultBase

    #region XmlMsgGetAboutResult
    /// <summary>
    /// Root FACTS_GetAboutResult, carrying the about text as a string.
    /// </summary>
    public class XmlMsgGetAboutResult : XmlMsgStringResultBase
    {
        public XmlMsgGetAboutResult()
            : base("FACTS_GetAboutResult")
        {
        }

        public XmlMsgGetAboutResult(long pMsgId, string pSender, string pResult)
            : base("FACTS_GetAboutResult", pMsgId, pSender, pResult)
        {
        }
    }
    #endregion // XmlMsgGetAboutResult

    #region XmlMsgGetProfileStringResult
    /// <summary>
    /// Root FACTS_ModuleGetProfileStringResult, carrying the value that was read as a string.
    /// </summary>
    public class XmlMsgGetProfileStringResult : XmlMsgStringResultBase
    {
        public XmlMsgGetProfileStringResult()
            : base("FACTS_ModuleGetProfileStringResult")
        {
        }

        public XmlMsgGetProfileStringResult(long pMsgId, string pSender, string pResult)
            : base("FACTS_ModuleGetProfileStringResult", pMsgId, pSender, pResult)
        {
        }
    }
    #endregion // XmlMsgGetProfileStringResult

    #region XmlMsgReadConfigurationResult
    /// <summary>
    /// Combines a bool Result, written as 1 or 0, with the file text in a Content element.
    /// </summary>
    public class XmlMsgReadConfigurationResult : XmlMsgResult
    {
        bool Result;
        string FileContent = "";
        public XmlMsgReadConfigurationResult()
            : base()
        {
            XmlDocType = "FACTS_ModuleReadConfigurationResult";
            Valid = false;
        }
        /// <summary>
        /// Building form: stores the result and the file text before writing, so both elements
        /// appear.
        /// </summary>
        public XmlMsgReadConfigurationResult(long pMsgId, string pSender, bool pResult, string pFileContent)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_ModuleReadConfigurationResult";
            Result = pResult;
            FileContent = pFileContent;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            TextWriter.WriteElementString("Result", (Result == true) ? "1" : "0");
            TextWriter.WriteElementString("Content", FileContent);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Reads MsgID, Result and Content in that order after checking the root.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleReadConfigurationResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            GetElement("Content", ref FileContent);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
        public string GetFileContent()
        {
            return FileContent;
        }
    }
    #endregion // XmlMsgReadConfigurationResult

    #region XmlMsgCheckDialogParamResult
    /// <summary>
    /// Pairs a bool Result with an error text.
    /// </summary>
    public class XmlMsgCheckDialogParamResult : XmlMsgResult
    {
        bool Result;
        /// <summary>
        /// Kept in the field ErrorMsg but written and parsed under the element name ErrorText.
        /// </summary>
        string ErrorMsg = "";
        public XmlMsgCheckDialogParamResult()
            : base()
        {
            XmlDocType = "FACTS_ModuleCheckDlgParamResult";
            Valid = false;
        }
        /// <summary>
        /// Building form: the error text goes out whether the result is true or false.
        /// </summary>
        public XmlMsgCheckDialogParamResult(long pMsgId, string pSender, bool pResult, string pErrorMsg)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_ModuleCheckDlgParamResult";
            Result = pResult;
            ErrorMsg = pErrorMsg;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            TextWriter.WriteElementString("Result", (Result == true) ? "1" : "0");
            TextWriter.WriteElementString("ErrorText", ErrorMsg);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleCheckDlgParamResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            GetElement("ErrorText", ref ErrorMsg);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
        public string GetErrorMsg()
        {
            return ErrorMsg;
        }
    }
    #endregion // XmlMsgCheckDialogParamResult

    #region XmlMsgGetExpectedMacroRuntimeResult
    /// <summary>
    /// Root FACTS_ModuleGetDurationResult; it carries a long Duration instead of a Result element.
    /// </summary>
    public class XmlMsgGetExpectedMacroRuntimeResult : XmlMsgResult
    {
        long Duration;
        public XmlMsgGetExpectedMacroRuntimeResult()
            : base()
        {
            XmlDocType = "FACTS_ModuleGetDurationResult";
            Valid = false;
        }
        /// <summary>
        /// Building form: the id and sender go to XmlMsgResult, and pDuration becomes the Duration
        /// element.
        /// </summary>
        public XmlMsgGetExpectedMacroRuntimeResult(long pMsgId, string pSender, long pDuration)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_ModuleGetDurationResult";
            Duration = pDuration;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            TextWriter.WriteElementString("Duration", Duration.ToString());
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Reads MsgID into m_MsgId and then the long Duration.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleGetDurationResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Duration", ref Duration);
            Valid = true;
        }
        public long GetDuration()
        {
            return Duration;
        }
    }
    #endregion // XmlMsgGetExpectedMacroRuntimeResult

    #region XmlMsgIntResultBase
    // Shared by the messages below, which differ only in their document type.
    public abstract class XmlMsgIntResultBase : XmlMsgResult
    {
        /// <summary>
        /// Only a parameterless constructor exists, so Result is set only by Parse;
        /// CreateXMLContent on an unparsed instance writes Result 0.
        /// </summary>
        int Result;
        protected XmlMsgIntResultBase(string docType)
            : base()
        {
            XmlDocType = docType;
            Valid = false;
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            TextWriter.WriteElementString("Result", Result.ToString());
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Uses XmlDocType as the root name, so one Parse serves all the int reply subclasses
        /// below.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement(XmlDocType, ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public int GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgIntResultBase

    #region XmlMsgDFExecuteResult
    /// <summary>
    /// Root FACTS_DFExecuteResult, with an int result.
    /// </summary>
    public class XmlMsgDFExecuteResult : XmlMsgIntResultBase
    {
        public XmlMsgDFExecuteResult()
            : base("FACTS_DFExecuteResult")
        {
        }
    }
    #endregion // XmlMsgDFExecuteResult

    #region XmlMsgRobotExecuteResult
    /// <summary>
    /// Uses the bool layout, not the int one, with root FACTS_RobotExecuteResult; only the received
    /// constructor is declared.
    /// </summary>
    public class XmlMsgRobotExecuteResult : XmlMsgBoolResultBase
    {
        public XmlMsgRobotExecuteResult()
            : base("FACTS_RobotExecuteResult")
        {
        }
    }
    #endregion // XmlMsgRobotExecuteResult

    #region XmlMsgRobotSetSlotResult
    /// <summary>
    /// Bool layout with root FACTS_RobotSetSlotResult; received form only.
    /// </summary>
    public class XmlMsgRobotSetSlotResult : XmlMsgBoolResultBase
    {
        public XmlMsgRobotSetSlotResult()
            : base("FACTS_RobotSetSlotResult")
        {
        }
    }
    #endregion // XmlMsgRobotSetSlotResult

    #region XmlMsgRobotDeleteResult
    /// <summary>
    /// Bool layout with root FACTS_RobotDeleteResult; received form only.
    /// </summary>
    public class XmlMsgRobotDeleteResult : XmlMsgBoolResultBase
    {
        public XmlMsgRobotDeleteResult()
            : base("FACTS_RobotDeleteResult")
        {
        }
    }
    #endregion // XmlMsgRobotDeleteResult

    #region XmlMsgToolWorkResult
    /// <summary>
    /// Int layout with root FACTS_ToolWorkResult.
    /// </summary>
    public class XmlMsgToolWorkResult : XmlMsgIntResultBase
    {
        public XmlMsgToolWorkResult()
            : base("FACTS_ToolWorkResult")
        {
        }
    }
    #endregion // XmlMsgToolWorkResult

    #region XmlMsgToolExecuteResult
    /// <summary>
    /// Int layout with root FACTS_ToolExecuteResult.
    /// </summary>
    public class XmlMsgToolExecuteResult : XmlMsgIntResultBase
    {
        public XmlMsgToolExecuteResult()
            : base("FACTS_ToolExecuteResult")
        {
        }
    }
    #endregion // XmlMsgToolExecuteResult

    #region XmlMsgToolPrepareSourceResult
    /// <summary>
    /// Int layout with root FACTS_ToolPrepareSourceResult.
    /// </summary>
    public class XmlMsgToolPrepareSourceResult : XmlMsgIntResultBase
    {
        public XmlMsgToolPrepareSourceResult()
            : base("FACTS_ToolPrepareSourceResult")
        {
        }
    }
    #endregion // XmlMsgToolPrepareSourceResult

    #region XmlMsgToolPrepareDestResult
    /// <summary>
    /// Int layout with root FACTS_ToolPrepareDestResult.
    /// </summary>
    public class XmlMsgToolPrepareDestResult : XmlMsgIntResultBase
    {
        public XmlMsgToolPrepareDestResult()
            : base("FACTS_ToolPrepareDestResult")
        {
        }
    }
    #endregion // XmlMsgToolPrepareDestResult

    #region XmlMsgToolFinishSourceResult
    /// <summary>
    /// Int layout with root FACTS_ToolFinishSourceResult.
    /// </summary>
    public class XmlMsgToolFinishSourceResult : XmlMsgIntResultBase
    {
        public XmlMsgToolFinishSourceResult()
            : base("FACTS_ToolFinishSourceResult")
        {
        }
    }
    #endregion // XmlMsgToolFinishSourceResult

    #region XmlMsgToolFinishDestResult
    /// <summary>
    /// Int layout with root FACTS_ToolFinishDestResult.
    /// </summary>
    public class XmlMsgToolFinishDestResult : XmlMsgIntResultBase
    {
        public XmlMsgToolFinishDestResult()
            : base("FACTS_ToolFinishDestResult")
        {
        }
    }
    #endregion // XmlMsgToolFinishDestResult

    #region XmlMsgToolWaitForReadyResult
    /// <summary>
    /// Int layout with root FACTS_ToolWaitForReadyResult.
    /// </summary>
    public class XmlMsgToolWaitForReadyResult : XmlMsgIntResultBase
    {
        public XmlMsgToolWaitForReadyResult()
            : base("FACTS_ToolWaitForReadyResult")
        {
        }
    }
    #endregion // XmlMsgToolWaitForReadyResult

    #region XmlMsgRobotGetSlotResult
    /// <summary>
    /// A bool Result plus a Value text. With only the parameterless constructor, its fields come
    /// from Parse.
    /// </summary>
    public class XmlMsgRobotGetSlotResult : XmlMsgResult
    {
        bool Result;
        string Value = "";
        public XmlMsgRobotGetSlotResult()
            : base()
        {
            XmlDocType = "FACTS_RobotGetSlotResult";
            Valid = false;
        }
        /// <summary>
        /// On an unparsed instance this writes Result 0 and an empty Value.
        /// </summary>
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            TextWriter.WriteElementString("Result", (Result == true) ? "1" : "0");
            TextWriter.WriteElementString("Value", Value);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Reads MsgID, Result and Value, in that order, after the root check.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_RobotGetSlotResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            GetElement("Value", ref Value);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
        public string GetValue()
        {
            return Value;
        }
    }
    #endregion // XmlMsgRobotGetSlotResult

    #region XmlMsgToolRequestResult
    /// <summary>
    /// Like XmlMsgRobotGetSlotResult, but its Result is an int rather than a bool.
    /// </summary>
    public class XmlMsgToolRequestResult : XmlMsgResult
    {
        int Result;
        string Value = "";
        public XmlMsgToolRequestResult()
            : base()
        {
            XmlDocType = "FACTS_ToolRequestResult";
            Valid = false;
        }
        /// <summary>
        /// Result is written with int.ToString, so a result of 3 gives
        /// &lt;Result&gt;3&lt;/Result&gt;.
        /// </summary>
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            TextWriter.WriteElementString("Result", Result.ToString());
            TextWriter.WriteElementString("Value", Value);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        /// <summary>
        /// Reads the int Result and the Value text after MsgID.
        /// </summary>
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ToolRequestResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            GetElement("Value", ref Value);
            Valid = true;
        }
        public int GetResult()
        {
            return Result;
        }
        public string GetValue()
        {
            return Value;
        }
    }
    #endregion // XmlMsgToolRequestResult

    #region XmlMsgFeedback
    /// <summary>
    /// Built by Instrument.SendFeedback from the id and sender of the execute message, the process
    /// id and the end state.
    /// </summary>
    public class XmlMsgFeedback : XmlMsgResult
    {
        /// <summary>
        /// PID is the process id given to SendFeedback; Status is the state it reports.
        /// </summary>
        int PID;
        FBState Status;
        public XmlMsgFeedback(long pMsgId, string pSender, int pPID, FBState pStatus)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_ModuleFeedback";
            PID = pPID;
            Status = pStatus;
            CreateXMLContent();
        }
        public void CreateXMLContent()
        {
            Valid = false;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter TextWriter = new System.Xml.XmlTextWriter(SWriter);
            TextWriter.Formatting = System.Xml.Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            TextWriter.WriteElementString("PID", PID.ToString());
            // Status goes out as the enum's integer value, not its name; Parse reads it back
            // through the FBState overload of GetElement.
            TextWriter.WriteElementString("Status", ((int)Status).ToString());
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleFeedback", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("PID", ref PID);
            GetElement("Status", ref Status);
            Valid = true;
        }
    }
    #endregion // XmlMsgFeedback

}

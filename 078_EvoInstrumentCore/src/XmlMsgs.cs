using System;
using System.Collections;
using System.Xml;

namespace EvoInstrument
{
    // FACTS messages between EVOware and its instrument drivers, written like the message
    // classes of FacsModuleMessages.cs: build the XML from the values, or parse it back.

    #region XmlMsgInitialize
    public class XmlMsgInitialize : XmlMsgBase
    {
        public XmlMsgInitialize()
        {
            XmlDocType = "FACTS_Initialize";
            CreateXMLContent();
        }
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_Initialize", ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgInitialize

    #region XmlMsgIsInitialized
    public class XmlMsgIsInitialized : XmlMsgBase
    {
        public XmlMsgIsInitialized()
        {
            XmlDocType = "FACTS_IsInitialized";
            CreateXMLContent();
        }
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_IsInitialized", ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgIsInitialized

    #region XmlMsgIsShutdown
    public class XmlMsgIsShutdown : XmlMsgBase
    {
        public XmlMsgIsShutdown()
        {
            XmlDocType = "FACTS_IsShutdown";
            CreateXMLContent();
        }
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_IsShutdown", ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgIsShutdown

    #region XmlMsgAskForRegister
    public class XmlMsgAskForRegister : XmlMsgBase
    {
        public XmlMsgAskForRegister()
        {
            XmlDocType = "FACTS_ModuleAskForRegister";
            CreateXMLContent();
        }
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleAskForRegister", ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgAskForRegister

    #region XmlMsgShutdown
    public class XmlMsgShutdown : XmlMsgBase
    {
        public XmlMsgShutdown(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_Shutdown";
            Valid = false;
        }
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_Shutdown", ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgShutdown

    #region XmlMsgHaltMacro
    public class XmlMsgHaltMacro : XmlMsgBase
    {
        public XmlMsgHaltMacro(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_NotHalt";
            Valid = false;
        }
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_NotHalt", ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgHaltMacro

    #region XmlMsgTimeout
    public class XmlMsgTimeout : XmlMsgBase
    {
        public XmlMsgTimeout(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_Timeout";
            Valid = false;
        }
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_Timeout", ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgTimeout

    #region XmlMsgAskForDisconnect
    public class XmlMsgAskForDisconnect : XmlMsgBase
    {
        public XmlMsgAskForDisconnect(string pContent)
            : base(pContent)
        {
            XmlDocType = "AskForDisconnect";
            Valid = false;
        }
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("AskForDisconnect", ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgAskForDisconnect

    #region XmlMsgGetAbout
    public class XmlMsgGetAbout : XmlMsgBase
    {
        public XmlMsgGetAbout(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_GetAbout";
            Valid = false;
        }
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_GetAbout", ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgGetAbout

    #region XmlMsgReadConfiguration
    public class XmlMsgReadConfiguration : XmlMsgBase
    {
        public XmlMsgReadConfiguration(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleReadConfiguration";
            Valid = false;
        }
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleReadConfiguration", ref test);    // parse the root node
            Valid = true;
        }
    }
    #endregion // XmlMsgReadConfiguration

    #region XmlMsgWriteConfiguration
    public class XmlMsgWriteConfiguration : XmlMsgBase
    {
        string FileContent = "";
        public XmlMsgWriteConfiguration()
        {
            XmlDocType = "FACTS_ModuleWriteConfiguration";
            Valid = false;
        }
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
    public class XmlMsgGetProfileString : XmlMsgBase
    {
        string Section = "";
        string Key = "";
        string Default = "";
        public XmlMsgGetProfileString(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleGetProfileString";
            Valid = false;
        }
        public XmlMsgGetProfileString(string pSection, string pKey, string pDefault)
        {
            XmlDocType = "FACTS_ModuleGetProfileString";
            Section = pSection;
            Key = pKey;
            Default = pDefault;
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
            TextWriter.WriteElementString("Default", Default);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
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
    public class XmlMsgWriteProfileString : XmlMsgBase
    {
        string Section = "";
        string Key = "";
        string Value = "";
        public XmlMsgWriteProfileString(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleWriteProfileString";
            Valid = false;
        }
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

    #region XmlMsgCheckDialogParam
    public class XmlMsgCheckDialogParam : XmlMsgBase
    {
        string Macro = "";
        string Parameter = "";
        public XmlMsgCheckDialogParam(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleCheckDlgParam";
            Valid = false;
        }
        public XmlMsgCheckDialogParam(string pMacro, string pParameter)
        {
            XmlDocType = "FACTS_ModuleCheckDlgParam";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleCheckDlgParam", ref test);    // parse the root node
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
    #endregion // XmlMsgCheckDialogParam

    #region XmlMsgGetDialogFormat
    public class XmlMsgGetDialogFormat : XmlMsgBase
    {
        string Macro = "";
        string Parameter = "";
        public XmlMsgGetDialogFormat(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleGetDialogFormat";
            Valid = false;
        }
        public XmlMsgGetDialogFormat(string pMacro, string pParameter)
        {
            XmlDocType = "FACTS_ModuleGetDialogFormat";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleGetDialogFormat", ref test);    // parse the root node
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
    #endregion // XmlMsgGetDialogFormat

    #region XmlMsgGetExpectedMacroRuntime
    public class XmlMsgGetExpectedMacroRuntime : XmlMsgBase
    {
        string Macro = "";
        string Parameter = "";
        public XmlMsgGetExpectedMacroRuntime(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleGetDuration";
            Valid = false;
        }
        public XmlMsgGetExpectedMacroRuntime(string pMacro, string pParameter)
        {
            XmlDocType = "FACTS_ModuleGetDuration";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleGetDuration", ref test);    // parse the root node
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
    #endregion // XmlMsgGetExpectedMacroRuntime

    #region XmlMsgDFExecute
    public class XmlMsgDFExecute : XmlMsgBase
    {
        string ExeString = "";
        public XmlMsgDFExecute()
        {
            XmlDocType = "FACTS_DFExecute";
            Valid = false;
        }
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

    #region XmlMsgToolWork
    public class XmlMsgToolWork : XmlMsgToolBase
    {
        public XmlMsgToolWork(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ToolWork";
            Valid = false;
        }
        public XmlMsgToolWork(string pRobot, string pObject, long pDuration)
        {
            XmlDocType = "FACTS_ToolWork";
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
            GetElement("FACTS_ToolWork", ref test);    // parse the root node
            GetElement("Robot", ref Robot);
            GetElement("Object", ref Object);
            GetElement("Duration", ref Duration);
            Valid = true;
        }
    }
    #endregion // XmlMsgToolWork

    #region XmlMsgToolWaitForReady
    public class XmlMsgToolWaitForReady : XmlMsgToolBase
    {
        public XmlMsgToolWaitForReady(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ToolWaitForReady";
            Valid = false;
        }
        public XmlMsgToolWaitForReady(string pRobot, string pObject, long pDuration)
        {
            XmlDocType = "FACTS_ToolWaitForReady";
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
            GetElement("FACTS_ToolWaitForReady", ref test);    // parse the root node
            GetElement("Robot", ref Robot);
            GetElement("Object", ref Object);
            GetElement("Duration", ref Duration);
            Valid = true;
        }
    }
    #endregion // XmlMsgToolWaitForReady

    #region XmlMsgToolExecute
    public class XmlMsgToolExecute : XmlMsgToolBase
    {
        string Command = "";
        public XmlMsgToolExecute(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ToolExecute";
            Valid = false;
        }
        public XmlMsgToolExecute(string pCommand, long pDuration)
        {
            XmlDocType = "FACTS_ToolExecute";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ToolExecute", ref test);    // parse the root node
            GetElement("Command", ref Command);
            GetElement("Duration", ref Duration);
            Valid = true;
        }
        public string GetCommand()
        {
            return Command;
        }
    }
    #endregion // XmlMsgToolExecute

    #region XmlMsgToolRequest
    public class XmlMsgToolRequest : XmlMsgToolBase
    {
        string Command = "";
        public XmlMsgToolRequest(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ToolRequest";
            Valid = false;
        }
        public XmlMsgToolRequest(string pCommand, long pDuration)
        {
            XmlDocType = "FACTS_ToolRequest";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ToolRequest", ref test);    // parse the root node
            GetElement("Command", ref Command);
            GetElement("Duration", ref Duration);
            Valid = true;
        }
        public string GetCommand()
        {
            return Command;
        }
    }
    #endregion // XmlMsgToolRequest

    #region XmlMsgToolPrepareSource
    public class XmlMsgToolPrepareSource : XmlMsgToolBase
    {
        string Location = "";
        SPoint Position;
        public XmlMsgToolPrepareSource(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ToolPrepareSource";
            Valid = false;
        }
        public XmlMsgToolPrepareSource(string pRobot, string pObject, long pDuration, string pLocation, SPoint pPosition)
        {
            XmlDocType = "FACTS_ToolPrepareSource";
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
            GetElement("FACTS_ToolPrepareSource", ref test);    // parse the root node
            GetElement("Robot", ref Robot);
            GetElement("Object", ref Object);
            GetElement("Duration", ref Duration);
            GetElement("Location", ref Location);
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
    #endregion // XmlMsgToolPrepareSource

    #region XmlMsgToolPrepareDest
    public class XmlMsgToolPrepareDest : XmlMsgToolBase
    {
        string Location = "";
        SPoint Position;
        public XmlMsgToolPrepareDest(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ToolPrepareDest";
            Valid = false;
        }
        public XmlMsgToolPrepareDest(string pRobot, string pObject, long pDuration, string pLocation, SPoint pPosition)
        {
            XmlDocType = "FACTS_ToolPrepareDest";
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
            GetElement("FACTS_ToolPrepareDest", ref test);    // parse the root node
            GetElement("Robot", ref Robot);
            GetElement("Object", ref Object);
            GetElement("Duration", ref Duration);
            GetElement("Location", ref Location);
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
    #endregion // XmlMsgToolPrepareDest

    #region XmlMsgToolFinishSource
    public class XmlMsgToolFinishSource : XmlMsgToolBase
    {
        string Location = "";
        SPoint Position;
        public XmlMsgToolFinishSource(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ToolFinishSource";
            Valid = false;
        }
        public XmlMsgToolFinishSource(string pRobot, string pObject, long pDuration, string pLocation, SPoint pPosition)
        {
            XmlDocType = "FACTS_ToolFinishSource";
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
            GetElement("FACTS_ToolFinishSource", ref test);    // parse the root node
            GetElement("Robot", ref Robot);
            GetElement("Object", ref Object);
            GetElement("Duration", ref Duration);
            GetElement("Location", ref Location);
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
    #endregion // XmlMsgToolFinishSource

    #region XmlMsgToolFinishDest
    public class XmlMsgToolFinishDest : XmlMsgToolBase
    {
        string Location = "";
        SPoint Position;
        public XmlMsgToolFinishDest(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ToolFinishDest";
            Valid = false;
        }
        public XmlMsgToolFinishDest(string pRobot, string pObject, long pDuration, string pLocation, SPoint pPosition)
        {
            XmlDocType = "FACTS_ToolFinishDest";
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
            GetElement("FACTS_ToolFinishDest", ref test);    // parse the root node
            GetElement("Robot", ref Robot);
            GetElement("Object", ref Object);
            GetElement("Duration", ref Duration);
            GetElement("Location", ref Location);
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
    #endregion // XmlMsgToolFinishDest

    #region XmlMsgInitializeResult
    public class XmlMsgInitializeResult : XmlMsgResult
    {
        bool Result;
        public XmlMsgInitializeResult()
            : base()
        {
            XmlDocType = "FACTS_InitializeResult";
            Valid = false;
        }
        public XmlMsgInitializeResult(long pMsgId, string pSender, bool pResult)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_InitializeResult";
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
            GetElement("FACTS_InitializeResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgInitializeResult

    #region XmlMsgIsInitializedResult
    public class XmlMsgIsInitializedResult : XmlMsgResult
    {
        bool Result;
        public XmlMsgIsInitializedResult()
            : base()
        {
            XmlDocType = "FACTS_IsInitializedResult";
            Valid = false;
        }
        public XmlMsgIsInitializedResult(long pMsgId, string pSender, bool pResult)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_IsInitializedResult";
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
            GetElement("FACTS_IsInitializedResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgIsInitializedResult

    #region XmlMsgShutdownResult
    public class XmlMsgShutdownResult : XmlMsgResult
    {
        bool Result;
        public XmlMsgShutdownResult()
            : base()
        {
            XmlDocType = "FACTS_ShutdownResult";
            Valid = false;
        }
        public XmlMsgShutdownResult(long pMsgId, string pSender, bool pResult)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_ShutdownResult";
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
            GetElement("FACTS_ShutdownResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgShutdownResult

    #region XmlMsgIsShutdownResult
    public class XmlMsgIsShutdownResult : XmlMsgResult
    {
        bool Result;
        public XmlMsgIsShutdownResult()
            : base()
        {
            XmlDocType = "FACTS_IsShutdownResult";
            Valid = false;
        }
        public XmlMsgIsShutdownResult(long pMsgId, string pSender, bool pResult)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_IsShutdownResult";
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
            GetElement("FACTS_IsShutdownResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgIsShutdownResult

    #region XmlMsgWriteProfileStringResult
    public class XmlMsgWriteProfileStringResult : XmlMsgResult
    {
        bool Result;
        public XmlMsgWriteProfileStringResult()
            : base()
        {
            XmlDocType = "FACTS_ModuleWriteProfileStringResult";
            Valid = false;
        }
        public XmlMsgWriteProfileStringResult(long pMsgId, string pSender, bool pResult)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_ModuleWriteProfileStringResult";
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
            GetElement("FACTS_ModuleWriteProfileStringResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgWriteProfileStringResult

    #region XmlMsgGetAboutResult
    public class XmlMsgGetAboutResult : XmlMsgResult
    {
        string Result = "";
        public XmlMsgGetAboutResult()
            : base()
        {
            XmlDocType = "FACTS_GetAboutResult";
            Valid = false;
        }
        public XmlMsgGetAboutResult(long pMsgId, string pSender, string pResult)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_GetAboutResult";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_GetAboutResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public string GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgGetAboutResult

    #region XmlMsgGetProfileStringResult
    public class XmlMsgGetProfileStringResult : XmlMsgResult
    {
        string Result = "";
        public XmlMsgGetProfileStringResult()
            : base()
        {
            XmlDocType = "FACTS_ModuleGetProfileStringResult";
            Valid = false;
        }
        public XmlMsgGetProfileStringResult(long pMsgId, string pSender, string pResult)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_ModuleGetProfileStringResult";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ModuleGetProfileStringResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public string GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgGetProfileStringResult

    #region XmlMsgReadConfigurationResult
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
    public class XmlMsgCheckDialogParamResult : XmlMsgResult
    {
        bool Result;
        string ErrorMsg = "";
        public XmlMsgCheckDialogParamResult()
            : base()
        {
            XmlDocType = "FACTS_ModuleCheckDlgParamResult";
            Valid = false;
        }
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
    public class XmlMsgGetExpectedMacroRuntimeResult : XmlMsgResult
    {
        long Duration;
        public XmlMsgGetExpectedMacroRuntimeResult()
            : base()
        {
            XmlDocType = "FACTS_ModuleGetDurationResult";
            Valid = false;
        }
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

    #region XmlMsgDFExecuteResult
    public class XmlMsgDFExecuteResult : XmlMsgResult
    {
        int Result;
        public XmlMsgDFExecuteResult()
            : base()
        {
            XmlDocType = "FACTS_DFExecuteResult";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_DFExecuteResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public int GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgDFExecuteResult

    #region XmlMsgRobotExecuteResult
    public class XmlMsgRobotExecuteResult : XmlMsgResult
    {
        bool Result;
        public XmlMsgRobotExecuteResult()
            : base()
        {
            XmlDocType = "FACTS_RobotExecuteResult";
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
            GetElement("FACTS_RobotExecuteResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgRobotExecuteResult

    #region XmlMsgRobotSetSlotResult
    public class XmlMsgRobotSetSlotResult : XmlMsgResult
    {
        bool Result;
        public XmlMsgRobotSetSlotResult()
            : base()
        {
            XmlDocType = "FACTS_RobotSetSlotResult";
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
            GetElement("FACTS_RobotSetSlotResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgRobotSetSlotResult

    #region XmlMsgRobotDeleteResult
    public class XmlMsgRobotDeleteResult : XmlMsgResult
    {
        bool Result;
        public XmlMsgRobotDeleteResult()
            : base()
        {
            XmlDocType = "FACTS_RobotDeleteResult";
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
            GetElement("FACTS_RobotDeleteResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public bool GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgRobotDeleteResult

    #region XmlMsgToolWorkResult
    public class XmlMsgToolWorkResult : XmlMsgResult
    {
        int Result;
        public XmlMsgToolWorkResult()
            : base()
        {
            XmlDocType = "FACTS_ToolWorkResult";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ToolWorkResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public int GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgToolWorkResult

    #region XmlMsgToolExecuteResult
    public class XmlMsgToolExecuteResult : XmlMsgResult
    {
        int Result;
        public XmlMsgToolExecuteResult()
            : base()
        {
            XmlDocType = "FACTS_ToolExecuteResult";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ToolExecuteResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public int GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgToolExecuteResult

    #region XmlMsgToolPrepareSourceResult
    public class XmlMsgToolPrepareSourceResult : XmlMsgResult
    {
        int Result;
        public XmlMsgToolPrepareSourceResult()
            : base()
        {
            XmlDocType = "FACTS_ToolPrepareSourceResult";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ToolPrepareSourceResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public int GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgToolPrepareSourceResult

    #region XmlMsgToolPrepareDestResult
    public class XmlMsgToolPrepareDestResult : XmlMsgResult
    {
        int Result;
        public XmlMsgToolPrepareDestResult()
            : base()
        {
            XmlDocType = "FACTS_ToolPrepareDestResult";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ToolPrepareDestResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public int GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgToolPrepareDestResult

    #region XmlMsgToolFinishSourceResult
    public class XmlMsgToolFinishSourceResult : XmlMsgResult
    {
        int Result;
        public XmlMsgToolFinishSourceResult()
            : base()
        {
            XmlDocType = "FACTS_ToolFinishSourceResult";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ToolFinishSourceResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public int GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgToolFinishSourceResult

    #region XmlMsgToolFinishDestResult
    public class XmlMsgToolFinishDestResult : XmlMsgResult
    {
        int Result;
        public XmlMsgToolFinishDestResult()
            : base()
        {
            XmlDocType = "FACTS_ToolFinishDestResult";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ToolFinishDestResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public int GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgToolFinishDestResult

    #region XmlMsgToolWaitForReadyResult
    public class XmlMsgToolWaitForReadyResult : XmlMsgResult
    {
        int Result;
        public XmlMsgToolWaitForReadyResult()
            : base()
        {
            XmlDocType = "FACTS_ToolWaitForReadyResult";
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
        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement("FACTS_ToolWaitForReadyResult", ref test);    // parse the root node
            GetElement("MsgID", ref m_MsgId);
            GetElement("Result", ref Result);
            Valid = true;
        }
        public int GetResult()
        {
            return Result;
        }
    }
    #endregion // XmlMsgToolWaitForReadyResult

    #region XmlMsgRobotGetSlotResult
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
    public class XmlMsgFeedback : XmlMsgResult
    {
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

/*
 * Reads FACTS request messages out of XML content and builds FACTS result and protocol messages as
 * XML text. Each Parse first sets Valid to false, pulls values with the base GetElement calls and
 * sets Valid to true only as its last step, so an exception leaves the message marked invalid.
 * Each builder constructor writes one root element named by XmlDocType with an indented
 * XmlTextWriter over a StringWriter, stores the text in XmlContent and marks it valid. Dialog
 * fields are polymorphic: a FieldDesc subclass's CurrentField gives the Type number and its Write
 * adds type-specific children, while FieldDesc.Read turns that number and those children back into
 * the matching subclass, so the two sides must change together.
 */
using System;
using System.Collections;
using System.Xml;

namespace EvoInstrument
{
    #region Exceptions
    public class EvoDriverException : ApplicationException
    {
        public EvoDriverException(string msg) : base(msg) { }
        public EvoDriverException(string msg, Exception innerException) : base(msg, innerException) { }
    }

    /// <summary>
    /// Parse failures derive from EvoDriverException, so a handler for the driver exception also
    /// catches them.
    /// </summary>
    public class XmlMsgParseException : EvoDriverException
    {
        public XmlMsgParseException(string msg) : base(msg) { }
        public XmlMsgParseException(string msg, Exception innerException) : base(msg, innerException) { }
    }

    public class XmlElementNotFound : XmlMsgParseException
    {
        public XmlElementNotFound(string msg) : base(msg) { }
    }
    #endregion

    #region XmlMsgExecuteMacro
    /// <summary>
    /// FACTS asks the driver to run a macro: ExecutionString "Macro(p1,p2,...)" with PID,
    /// duration and the calling process.
    /// </summary>
    public class XmlMsgExecuteMacro : XmlMsgBase
    {
        /// <summary>
        /// Parse fills PID directly from its element and fills Macro, ParameterString and
        /// Parameters by splitting ExecutionString.
        /// </summary>
        public ExecutionData ExeData = new ExecutionData();
        public int Duration;
        public string ProcessName = "";
        public int ProcessID;
        public string MacroID = "";

        /// <summary>
        /// The constructor only hands the content to the base and names the root element; the
        /// fields hold their defaults until Parse runs.
        /// </summary>
        public XmlMsgExecuteMacro(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleExecuteMacro";
            Valid = false;
        }

        public override void Parse()
        {
            string test = "";
            string exeString = "";
            Valid = false;
            GetElement(XmlDocType, ref test);    // parse the root node
            // ExecutionString is kept local because only its split parts are stored.
            GetElement("ExecutionString", ref exeString);
            GetElement("PID", ref ExeData.PID);
            GetElement("Duration", ref Duration);
            GetElement("ProcessName", ref ProcessName);
            GetElement("ProcessID", ref ProcessID);
            GetElement("MacroID", ref MacroID);
            // Example: "Mix(A,B)" gives open 3 and close 7, so Macro is "Mix", ParameterString is
            // "A,B" and Parameters is ["A","B"]. LastIndexOf keeps inner parentheses, so "M(f(x))"
            // gives the ParameterString "f(x)".
            int open = exeString.IndexOf('(');
            int close = exeString.LastIndexOf(')');
            // A missing '(' gives open -1, and a missing ')' or one before '(' makes close smaller
            // than open; in either case the throw leaves Valid false.
            if (open < 0 || close < open)
                throw new XmlMsgParseException("Invalid execution string: " + exeString);
            ExeData.Macro = exeString.Substring(0, open);
            ExeData.ParameterString = exeString.Substring(open + 1, close - open - 1);
            // "Mix()" yields zero parameters, where Split would yield one empty string.
            ExeData.Parameters = ExeData.ParameterString.Length == 0 ? new string[0] : ExeData.ParameterString.Split(',');
            for (int i = 0; i < ExeData.Parameters.Length; i++)
            {
                // Each element is passed by ref, so the converted text replaces the raw parameter
                // in the array itself.
                ConvertParameterStringToString(ref ExeData.Parameters[i]);
            }
            Valid = true;
        }
    }

    /// <summary>
    /// Parses exactly like the macro request, because Parse reads the root through XmlDocType; only
    /// the root element name differs.
    /// </summary>
    public class XmlMsgExecuteIt : XmlMsgExecuteMacro
    {
        public XmlMsgExecuteIt(string pContent)
            : base(pContent)
        {
            // This runs after the base constructor has set its own name, so this root name is the
            // one that applies.
            XmlDocType = "FACTS_ModuleExecuteIt";
        }
    }
    #endregion

    #region XmlMsgGetLFAction
    public class XmlMsgGetLFAction : XmlMsgBase
    {
        /// <summary>
        /// Filled by Parse through ReadLFAction and returned by GetLFAction; it holds its default
        /// until Parse succeeds.
        /// </summary>
        LFAction Action;

        public XmlMsgGetLFAction(string pContent)
            : base(pContent)
        {
            XmlDocType = "FACTS_ModuleGetLFAction";
            Valid = false;
        }

        public override void Parse()
        {
            string test = "";
            Valid = false;
            GetElement(XmlDocType, ref test);    // parse the root node
            // Action goes by ref, so ReadLFAction writes straight into this message's field.
            ReadLFAction(this, ref Action);
            Valid = true;
        }

        /// <summary>
        /// Reads each field by its element name from msg. These names must match the elements that
        /// XmlMsgGetLFActionResult writes.
        /// </summary>
        internal static void ReadLFAction(XmlMsgGetLFAction msg, ref LFAction action)
        {
            msg.GetElement("Before", ref action.Before);
            msg.GetElement("Module", ref action.Module);
            msg.GetElement("Macro", ref action.Macro);
            msg.GetElement("Duration", ref action.Duration);
            msg.GetElement("ObjectId", ref action.ObjectId);
            msg.GetElement("Type", ref action.Type);
            msg.GetElement("Number", ref action.Number);
            msg.GetElement("LFActionFromProcess", ref action.LFActionFromProcess);
            msg.GetElement("Request", ref action.Request);
        }

        /// <summary>
        /// These overloads hide the base ones and only forward to them with the same arguments.
        /// </summary>
        new void GetElement(string tag, ref string value) { base.GetElement(tag, ref value); }
        new void GetElement(string tag, ref int value) { base.GetElement(tag, ref value); }
        new void GetElement(string tag, ref bool value) { base.GetElement(tag, ref value); }

        /// <summary>
        /// Before a successful Parse this returns the default value of Action.
        /// </summary>
        public LFAction GetLFAction()
        {
            return Action;
        }
    }

    public class XmlMsgGetLFActionResult : XmlMsgResult
    {
        /// <summary>
        /// Supplies a default LFAction; with a false result no action fields are written anyway.
        /// </summary>
        public XmlMsgGetLFActionResult(long pMsgId, string pSender, bool pResult)
            : this(pMsgId, pSender, pResult, new LFAction())
        {
        }

        /// <summary>The action is written only with a true result.</summary>
        public XmlMsgGetLFActionResult(long pMsgId, string pSender, bool pResult, LFAction pAction)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_ModuleGetLFActionResult";
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            XmlTextWriter TextWriter = new XmlTextWriter(SWriter);
            TextWriter.Formatting = Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            // A false result produces a message with only MsgID and Result, e.g. Result "0".
            TextWriter.WriteElementString("Result", pResult ? "1" : "0");
            if (pResult)
            {
                // Booleans go out as "1"/"0" and numbers through ToString.
                TextWriter.WriteElementString("Before", pAction.Before ? "1" : "0");
                TextWriter.WriteElementString("Module", pAction.Module.ToString());
                TextWriter.WriteElementString("Macro", pAction.Macro);
                TextWriter.WriteElementString("Duration", pAction.Duration.ToString());
                TextWriter.WriteElementString("ObjectId", pAction.ObjectId.ToString());
                TextWriter.WriteElementString("Type", pAction.Type);
                TextWriter.WriteElementString("Number", pAction.Number.ToString());
                TextWriter.WriteElementString("LFActionFromProcess", pAction.LFActionFromProcess);
                TextWriter.WriteElementString("Request", pAction.Request);
            }
            TextWriter.WriteEndElement();
            // Close flushes the writer into SWriter; without it ToString could miss the end of the
            // document.
            TextWriter.Close();
            // The message is built rather than parsed, so it is marked valid directly.
            XmlContent = SWriter.ToString();
            Valid = true;
        }
    }
    #endregion

    #region XmlMsgGetDialogFormatResult
    /// <summary>
    /// The fields of a macro's parameter dialog: one Field element per OneField, holding its
    /// Type, Name, Length, Unit and the descriptor values.
    /// </summary>
    public class XmlMsgGetDialogFormatResult : XmlMsgResult
    {
        /// <summary>
        /// Holds OneField items; the sending constructor writes it and Parse replaces it.
        /// </summary>
        ArrayList MetaList = new ArrayList();

        /// <summary>
        /// Receiving side: MetaList stays empty and Valid false until Parse fills them.
        /// </summary>
        public XmlMsgGetDialogFormatResult()
            : base()
        {
            XmlDocType = "FACTS_ModuleGetDialogFormatResult";
            Valid = false;
        }

        public XmlMsgGetDialogFormatResult(long pMsgId, string pSender, ArrayList pMetaList)
            : base(pMsgId, pSender, "")
        {
            XmlDocType = "FACTS_ModuleGetDialogFormatResult";
            // A null list keeps the empty list, so the message then carries only MsgID.
            if (pMetaList != null)
                MetaList = pMetaList;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            XmlTextWriter TextWriter = new XmlTextWriter(SWriter);
            TextWriter.Formatting = Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            TextWriter.WriteElementString("MsgID", MsgId.ToString());
            // Each item is cast to OneField; an item of any other type throws InvalidCastException
            // partway through writing.
            foreach (OneField field in MetaList)
            {
                TextWriter.WriteStartElement("Field");
                // Type is the enum's integer, which Parse casts back before calling
                // FieldDesc.Read.
                TextWriter.WriteElementString("Type", ((int)field.FieldDesc.CurrentField).ToString());
                TextWriter.WriteElementString("Name", field.FieldName);
                TextWriter.WriteElementString("Length", field.FieldLength.ToString());
                TextWriter.WriteElementString("Unit", field.FieldUnit);
                // The descriptor adds its own elements inside this Field element, e.g. Default,
                // Min, Max and IsFloat for a numeric field.
                field.FieldDesc.Write(TextWriter);
                TextWriter.WriteEndElement();
            }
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
            GetElement("MsgID", ref m_MsgId);
            // The content is loaded again into a DOM to walk the repeated Field elements.
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(XmlContent);
            // A fresh list means a second Parse replaces the fields instead of appending to them.
            MetaList = new ArrayList();
            // SelectNodes("Field") matches only direct children of the root element.
            foreach (XmlElement f in doc.DocumentElement.SelectNodes("Field"))
            {
                OneField field = new OneField();
                // A missing child element makes the indexer return null and throws here, and a
                // non-numeric Length makes int.Parse throw; either way Valid stays false.
                field.FieldName = f["Name"].InnerText;
                field.FieldLength = int.Parse(f["Length"].InnerText);
                field.FieldUnit = f["Unit"].InnerText;
                // A Type number with no case of its own in Read falls into its text-field branch.
                field.FieldDesc = FieldDesc.Read((FieldType)int.Parse(f["Type"].InnerText), f);
                MetaList.Add(field);
            }
            Valid = true;
        }

        public ArrayList GetMetaList()
        {
            return MetaList;
        }
    }
    #endregion

    #region XmlMsgProtocol
    /// <summary>A FACTS_Protocol entry (error, warning or information of a module).</summary>
    public class XmlMsgProtocol : XmlMsgBase
    {
        /// <summary>
        /// Builds the message completely at construction; there is no content to parse.
        /// </summary>
        public XmlMsgProtocol(ProtocolContent c)
        {
            XmlDocType = XmlMsgConst.MST_FACTS_Protocol;
            System.IO.StringWriter SWriter = new System.IO.StringWriter();
            XmlTextWriter TextWriter = new XmlTextWriter(SWriter);
            TextWriter.Formatting = Formatting.Indented;
            TextWriter.WriteStartElement(XmlDocType);
            // A null module becomes "" for the header.
            CreateHeader(TextWriter, c.Module == null ? "" : c.Module);
            TextWriter.WriteElementString(XmlMsgConst.MSE_P_StartTime, DateTimeString(c.StartTime));
            TextWriter.WriteElementString(XmlMsgConst.MSE_P_EndTime, DateTimeString(c.EndTime));
            TextWriter.WriteElementString(XmlMsgConst.MSE_Module, c.Module);
            TextWriter.WriteElementString(XmlMsgConst.MSE_Macro, c.Macro);
            TextWriter.WriteElementString(XmlMsgConst.MSE_Object, c.Object);
            TextWriter.WriteElementString(XmlMsgConst.MSE_Message, c.Message);
            // Status is written as the enum's integer value.
            TextWriter.WriteElementString(XmlMsgConst.MSE_Status, ((int)c.Status).ToString());
            TextWriter.WriteElementString(XmlMsgConst.MSE_ProcessName, c.ProcessName);
            TextWriter.WriteElementString(XmlMsgConst.MSE_ProcessID, c.ProcessId.ToString());
            TextWriter.WriteElementString(XmlMsgConst.MSE_MacroID, c.MacroId);
            TextWriter.WriteElementString(XmlMsgConst.MSE_Reason, c.Reason);
            TextWriter.WriteElementString(XmlMsgConst.MSE_Solution, c.Solution);
            TextWriter.WriteElementString(XmlMsgConst.MSE_Icon, c.Icon);
            TextWriter.WriteElementString(XmlMsgConst.MSE_ErrorNumber, c.ErrorNumber);
            TextWriter.WriteElementString(XmlMsgConst.MSE_HelpId, c.HelpId.ToString());
            TextWriter.WriteElementString(XmlMsgConst.MSE_LinkLabel1, c.LinkLabel1);
            TextWriter.WriteElementString(XmlMsgConst.MSE_LinkType1, c.LinkType1.ToString());
            TextWriter.WriteElementString(XmlMsgConst.MSE_LinkDestination1, c.LinkDestination1);
            TextWriter.WriteElementString(XmlMsgConst.MSE_LinkLabel2, c.LinkLabel2);
            TextWriter.WriteElementString(XmlMsgConst.MSE_LinkType2, c.LinkType2.ToString());
            TextWriter.WriteElementString(XmlMsgConst.MSE_LinkDestination2, c.LinkDestination2);
            TextWriter.WriteEndElement();
            TextWriter.Close();
            XmlContent = SWriter.ToString();
            Valid = true;
        }
    }
    #endregion

    #region Dialog format
    /// <summary>One input field of the generic macro parameter dialog.</summary>
    public class OneField
    {
        public string FieldName = "";
        public int FieldLength;
        public string FieldUnit = "";
        /// <summary>
        /// Decides the Type number and the extra elements written for this field; the dialog-format
        /// writer reads it without a null check.
        /// </summary>
        public FieldDesc FieldDesc;
    }

    /// <summary>
    /// Write and Read are inverses: every element that Write emits for a subtype is looked up by
    /// the same name in Read.
    /// </summary>
    public abstract class FieldDesc
    {
        public abstract FieldType CurrentField { get; }
        internal abstract void Write(XmlTextWriter w);

        /// <summary>
        /// Example: Type FT_NUMERIC with Default "2.5", Min "0", Max "10" and IsFloat "1" gives a
        /// NumericDesc with Number 2.5, Low 0, High 10 and IsFloat true. The invariant culture
        /// makes "2.5" parse on any locale, matching NumericDesc.Write.
        /// </summary>
        internal static FieldDesc Read(FieldType type, XmlElement f)
        {
            switch (type)
            {
                case FieldType.FT_NUMERIC:
                    NumericDesc n = new NumericDesc();
                    n.Number = double.Parse(f[XmlMsgConst.MSE_Default].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    n.Low = double.Parse(f[XmlMsgConst.MSE_Min].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    n.High = double.Parse(f[XmlMsgConst.MSE_Max].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    // Any text other than "1", including "true", gives false.
                    n.IsFloat = f[XmlMsgConst.MSE_IsFloat].InnerText == "1";
                    return n;
                case FieldType.FT_LIST:
                    ListDesc l = new ListDesc();
                    l.Default = f[XmlMsgConst.MSE_Default].InnerText;
                    // Value elements are added in document order; Default is not checked against
                    // the list.
                    foreach (XmlElement v in f.SelectNodes(XmlMsgConst.MSE_Value))
                        l.List.Add(v.InnerText);
                    return l;
                case FieldType.FT_CHECK:
                    CheckDesc c = new CheckDesc();
                    c.Checked = f[XmlMsgConst.MSE_Default].InnerText == "1";
                    return c;
                default:
                    // FT_ALPHA and every unlisted type land here. A BrowseType child is what tells
                    // a browse field apart, since BrowseDesc inherits the alpha CurrentField and
                    // so is written with the same Type.
                    AlphaDesc a = f["BrowseType"] == null ? new AlphaDesc() : new BrowseDesc();
                    a.FieldValue = f[XmlMsgConst.MSE_Default].InnerText;
                    if (a is BrowseDesc)
                    {
                        ((BrowseDesc)a).BrowseType = (BrowseType)int.Parse(f["BrowseType"].InnerText);
                        ((BrowseDesc)a).Filter = f["Filter"].InnerText;
                    }
                    // Returns either an AlphaDesc or a BrowseDesc, both typed as AlphaDesc here.
                    return a;
            }
        }
    }

    public class AlphaDesc : FieldDesc
    {
        public string FieldValue = "";
        /// <summary>
        /// Inherited unchanged by BrowseDesc.
        /// </summary>
        public override FieldType CurrentField { get { return FieldType.FT_ALPHA; } }
        internal override void Write(XmlTextWriter w)
        {
            w.WriteElementString(XmlMsgConst.MSE_Default, FieldValue);
        }
    }

    /// <summary>Text field with a button that opens a file or folder dialog.</summary>
    public class BrowseDesc : AlphaDesc
    {
        /// <summary>
        /// Browse fields default to the open-file dialog with an empty filter.
        /// </summary>
        public BrowseType BrowseType = BrowseType.OpenFile;
        public string Filter = "";
        internal override void Write(XmlTextWriter w)
        {
            // Default comes first through the base, then the browse elements; Read finds all of
            // them by name, so their order does not matter to it.
            base.Write(w);
            w.WriteElementString("BrowseType", ((int)BrowseType).ToString());
            w.WriteElementString("Filter", Filter);
        }
    }

    public class NumericDesc : FieldDesc
    {
        public double Number;
        public double Low;
        public double High;
        public bool IsFloat;
        public override FieldType CurrentField { get { return FieldType.FT_NUMERIC; } }
        internal override void Write(XmlTextWriter w)
        {
            // The invariant culture keeps '.' as the decimal point, so 2.5 is written as "2.5" and
            // not "2,5" on a German-locale machine.
            w.WriteElementString(XmlMsgConst.MSE_Default, Number.ToString(System.Globalization.CultureInfo.InvariantCulture));
            w.WriteElementString(XmlMsgConst.MSE_Min, Low.ToString(System.Globalization.CultureInfo.InvariantCulture));
            w.WriteElementString(XmlMsgConst.MSE_Max, High.ToString(System.Globalization.CultureInfo.InvariantCulture));
            w.WriteElementString(XmlMsgConst.MSE_IsFloat, IsFloat ? "1" : "0");
        }
    }

    public class ListDesc : FieldDesc
    {
        /// <summary>
        /// Items are written through ToString; Read fills the list back with strings only.
        /// </summary>
        public ArrayList List = new ArrayList();
        public string Default = "";
        public override FieldType CurrentField { get { return FieldType.FT_LIST; } }
        internal override void Write(XmlTextWriter w)
        {
            w.WriteElementString(XmlMsgConst.MSE_Default, Default);
            foreach (object v in List)
                w.WriteElementString(XmlMsgConst.MSE_Value, v.ToString());
        }
    }

    public class CheckDesc : FieldDesc
    {
        public bool Checked;
        public override FieldType CurrentField { get { return FieldType.FT_CHECK; } }
        internal override void Write(XmlTextWriter w)
        {
            // Read treats only "1" as checked.
            w.WriteElementString(XmlMsgConst.MSE_Default, Checked ? "1" : "0");
        }
    }
    #endregion
}

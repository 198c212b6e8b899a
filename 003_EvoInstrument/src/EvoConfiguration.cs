/*
 * Holds one macro call for an instrument action as a macro name, a duration and a list of typed
 * parameters. SetExec parses a call string: SetMacroName clears the list and rebuilds it from the
 * macro definition, then the call's arguments fill those slots, and extra arguments and an end
 * marker are appended. GetExec joins the values back into a call string. The macro definition
 * comes from the database, or from the module's script macros if the database lookup throws a
 * COMException. ConfIni holds the file name and optional module that the subclass reads.
 */
using System;
using System.Text;
using System.Linq;
using Garlario.EVOware.Configuration;
using FACTSDatabase;

namespace EvoInstrument
{
    public class ConfParameter
    {
        /// <summary>
        /// Type holds a data item type name or one of the markers "&lt;ExecParam&gt;" or
        /// "&lt;ExecParamEnd&gt;"; Value holds the argument text.
        /// </summary>
        private string sType;
        private string sValue;

        // Constructor
        public ConfParameter()
        {
            sType = "";
            sValue = "";
        }

        // Constructor
        public ConfParameter(string type, string name)
        {
            sType = type;
            sValue = name;
        }

        public string Type
        {
            get
            {
                return sType;
            }
            set
            {
                sType = value;
            }
        }

        public string Value
        {
            get
            {
                return sValue;
            }
            set
            {
                sValue = value;
            }
        }

    }

    /// <summary>
    /// base class of all other ini file classes
    /// </summary>
    public class ConfIni
    {
        protected string iniFileName;
        protected ConfModule confModule;

        /// <summary>
        /// objModule may be null, as the two-argument ConfLoadFreeAction constructor passes;
        /// SetMacroName checks for this before looking up script macros.
        /// </summary>
        public ConfIni(string filename, ConfModule objModule)
        {
            iniFileName = filename;
            confModule = objModule;
        }

        /// <summary>
        /// all childs should have this base acessor
        /// </summary>
        /// <returns></returns>
        public string GetIniFile()
        {
            return iniFileName;
        }

        /// <summary>
        /// all childs should have this base acessor
        /// </summary>
        /// <returns></returns>
        public ConfModule GetModuleObject()
        {
            return confModule;
        }


    }

    public class ConfLoadFreeAction : ConfIni
    {

        #region Reference to the database object!

        /// <summary>
        /// Database handle queried by SetMacroName; because this field is named System, the message
        /// box call uses global:: to reach the System namespace.
        /// </summary>
        private FACTSDatabase.System System;
        #endregion

        public ConfLoadFreeAction(FACTSDatabase.System sys, string filename)
            : base(filename, null)
        {
            this.System = sys;
            macroName = "";
            parameters = new System.Collections.ArrayList();
            duration = 0;
            executeStr = "";
        }

        public ConfLoadFreeAction(FACTSDatabase.System sys, string filename, ConfModule objModule)
            : base(filename, objModule)
        {
            this.System = sys;
            macroName = "";
            parameters = new System.Collections.ArrayList();
            duration = 0;
            executeStr = "";
        }

        public ConfLoadFreeAction(FACTSDatabase.System sys, string execute, string filename, ConfModule objModule)
            : base(filename, objModule)
        {
            // System and the list must be assigned before SetExec runs, since SetExec calls
            // SetMacroName, which uses both.
            this.System = sys;
            macroName = "";
            parameters = new System.Collections.ArrayList();
            duration = 0;
            executeStr = "";
            SetExec(execute);
        }

        private int duration;
        private string executeStr;

        public int Duration
        {
            get
            {
                return duration;
            }
            set
            {
                duration = value;
            }
        }

        public void SetExec(string execute)
        {
            executeStr = execute;
            macroName = Utility.GetMacro(executeStr);
            duration = Utility.GetDauer(executeStr);
            // ignoreTime is true so the duration just read from the call string is kept instead of
            // the macro's default; SetMacroName also clears the list, so repeated SetExec calls do
            // not pile up entries.
            SetMacroName(macroName, true);
            int start = this.parameters.Count;// macro parameter count
            string allExecuteParams = Utility.GetAllParameter(executeStr);
            // Defined slots take arguments 1 through start, because GetStringParameter is called
            // with 1 + i.
            for (int i = 0; i < start; i++)
            {
                ConfParameter param = (ConfParameter)this.parameters[i];
                param.Value = Utility.GetStringParameter(allExecuteParams, 1 + i);
            }
            // Arguments beyond the macro's definition continue at number start+1; with 2 defined
            // slots and 4 arguments, arguments 3 and 4 become "<ExecParam>" entries.
            for (int i = start + 1; i <= Utility.GetParameterCount(executeStr); i++)
            {
                string v = Utility.GetStringParameter(allExecuteParams, i);
                this.parameters.Add(new ConfParameter("<ExecParam>", v));
            }
            // The end marker is appended on every call; GetExec skips it when building the string.
            this.parameters.Add(new ConfParameter("<ExecParamEnd>", ""));
        }

        public void SetMacroName(string name, bool ignoreTime)
        {
            macroName = name;
            Clear();
            try
            {
                // A COMException raised here sends control to the script-macro fallback below; any
                // parameters already added stay in the list.
                Macro macro = System.get_Macro(macroName);
                if (!ignoreTime) duration = macro.Duration;
                for (int i = 0; i < macro.ParameterCount; i++)
                {
                    FACTSDatabase.Parameter p = macro.get_Parameter(i);
                    if (p.ParameterType == ItemType.DataIO)
                    {
                        DataItem t = p.Type;
                        // Each database parameter adds an entry with its data item type name and
                        // an empty value, to be filled by SetExec or SetParameter.
                        this.parameters.Add(new ConfParameter(t.Name, ""));
                    }
                    else
                    {
                        DataItem t = p.Type;
                        this.parameters.Add(new ConfParameter(t.Name, ""));
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // macro from script
                ConfModule m = this.GetModuleObject();
                // If there is no module, no AllMacros, or no macro of that name, a message is
                // shown and the list stays empty after Clear.
                ConfAllMacros allmacros = null;
                if (m != null)
                    allmacros = m.AllMacros;
                ConfOneMacro macro = null;
                if (allmacros != null)
                    macro = allmacros.GetMacro(macroName);
                if (macro != null)
                {
                    // When ignoreTime is false, the script macro's duration replaces the current
                    // one.
                    if (!ignoreTime) duration = macro.Duration;
                    foreach (ConfParameter p in macro.Parameters)
                    {
                        // Null entries in the script macro's list are skipped, so the slot count
                        // can be lower than that list's length.
                        if (p != null)
                            this.parameters.Add(new ConfParameter(p.Type, ""));
                    }
                }
                else
                    global::System.Windows.Forms.MessageBox.Show(string.Format(Instrument.resManager.GetString("ERR_ConfLoadFreeAction1"), macroName));

            }
        }

        public string GetExec()
        {
            // If there is no macro name, the result is an empty string rather than "()" text.
            if (macroName.Length == 0)
                return "";
            string exec = macroName + "(";
            for (int i = 0; i < parameters.Count; i++)
            {
                ConfParameter param = (ConfParameter)this.parameters[i];
                if (param.Type != "<ExecParamEnd>")
                {
                    // Commas go before every entry after the first. With values "1" and "2", the
                    // end marker and duration 5, macro "M" gives "M(1,2);5".
                    if (i > 0)
                        exec += ",";
                    exec += param.Value;
                }
            }
            exec += ");";
            exec += duration.ToString();
            return exec;
        }

        /// <summary>
        /// Each constructor replaces this null with a new list; assigning null through Parameters
        /// would make Clear and the other methods throw.
        /// </summary>
        private System.Collections.ArrayList parameters = null;

        public System.Collections.ArrayList Parameters
        {
            get
            {
                return this.parameters;
            }
            set
            {
                this.parameters = value;
            }
        }

        public void SetParameter(int index, string sValue)
        {
            if (this.parameters.Count < 1)
                return;
            // An index outside the list is ignored without any error.
            if (index < 0 || index >= parameters.Count)
                return; // out of bound
            ConfParameter param = (ConfParameter)this.parameters[index];
            param.Value = sValue;
        }

        public void SetParameter(string sType, string sValue)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                ConfParameter param = (ConfParameter)this.parameters[i];
                // Every entry with a matching type gets the value, so two slots of the same type
                // both change.
                if (sType == param.Type)
                    param.Value = sValue;
            }
        }

        /// <summary>
        /// Constructors set this to ""; GetExec reads its Length, so it must not be null when
        /// GetExec is called.
        /// </summary>
        private string macroName = null;
        public string MacroName
        {
            get { return macroName; }
            set { macroName = value; }
        }

        public void Clear()
        {
            this.parameters.Clear();
        }
    }
}

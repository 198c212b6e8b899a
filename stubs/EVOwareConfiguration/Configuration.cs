// Stand-in for EVOware's configuration library (Garlario.EVOware.Configuration): reads
// EVOware.xml settings by path and holds a module's script macros, with the members 003
// EvoInstrument calls.
using System;
using System.Collections;
using System.Xml;

namespace Garlario.EVOware.Configuration
{
    public class ConfModifiedException : Exception
    {
        public ConfModifiedException(string message) : base(message) { }
    }

    /// <summary>EVOware.xml reader: GetValue("Database/Path") returns the text of that element.</summary>
    public class XmlConfiguration
    {
        XmlDocument _document;

        public void Open(string fileName)
        {
            _document = new XmlDocument();
            _document.Load(fileName);
        }

        /// <summary>Text of the element at the path below the root, or "" when absent.</summary>
        public string GetValue(string path)
        {
            XmlNode node = _document == null || _document.DocumentElement == null ? null : _document.DocumentElement.SelectSingleNode(path);
            return node == null ? "" : node.InnerText;
        }

        public void Close()
        {
            _document = null;
        }
    }

    public class ConfOneMacro
    {
        public string Name;
        public int Duration;
        /// <summary>The macro's parameter descriptions, as the driver put them.</summary>
        public ArrayList Parameters = new ArrayList();
    }

    public class ConfAllMacros
    {
        readonly ArrayList _macros = new ArrayList();

        public void Add(ConfOneMacro macro)
        {
            _macros.Add(macro);
        }

        public ConfOneMacro GetMacro(string name)
        {
            int index = GetMacroIndex(name);
            return index < 0 ? null : (ConfOneMacro)_macros[index];
        }

        /// <summary>Position of the macro in the module's list, -1 when it has none of that name.</summary>
        public int GetMacroIndex(string name)
        {
            for (int i = 0; i < _macros.Count; i++)
            {
                if (((ConfOneMacro)_macros[i]).Name == name) return i;
            }
            return -1;
        }
    }

    public class ConfModule
    {
        public ConfAllMacros AllMacros = new ConfAllMacros();
    }
}

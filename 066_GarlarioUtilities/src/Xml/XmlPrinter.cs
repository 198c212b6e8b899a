using System.IO;
using System.Text;
using System.Xml;

namespace Garlario.Utilities.Xml
{
    /// <summary>
    /// Class for formatting the output of XmlDocuments using specific indentation and indent-char
    /// </summary>
    public class XmlPrinter
    {
        /// <summary>
        /// Defaults: indented output, three spaces per level.
        /// </summary>
        private int _indentation = 3;
        private char _indentationChar = ' ';
        private Formatting _formatting = Formatting.Indented;

        /// <summary>
        /// Passed unchanged to XmlTextWriter, which rejects a negative value with an
        /// ArgumentException when GetFormattedString runs. The ushort constructor cannot produce
        /// one.
        /// </summary>
        public int Indentation
        {
            get { return _indentation; }
            set { _indentation = value; }
        }

        public char IndentationChar
        {
            get { return _indentationChar; }
            set { _indentationChar = value; }
        }

        /// <summary>
        /// With Formatting.None, Indentation and IndentationChar have no effect.
        /// </summary>
        public Formatting Formatting
        {
            get { return _formatting; }
            set { _formatting = value; }
        }

        /// <summary>
        /// Constructor setting the members to their default values
        /// </summary>
        public XmlPrinter()
        {
        }

        /// <summary>
        /// Constructor for setting the dedicated members to the passed parameters
        /// </summary>
        /// <param name="indentation">int value between 1 and "max docu indentations"</param>
        /// <param name="indentationChar">instance of char</param>
        /// <param name="formatting">System.Xml.Formatting.None or System.Xml.Formatting.Indented</param>
        public XmlPrinter(ushort indentation, char indentationChar, Formatting formatting)
        {
            _indentation = indentation;
            _indentationChar = indentationChar;
            _formatting = formatting;
        }

        /// <summary>
        /// Formats an instance of System.Xml.XmlDocument class
        /// </summary>
        /// <param name="targetDoc">the input document to process</param>
        /// <returns>the resulting formatted string</returns>
        public string GetFormattedString(XmlDocument targetDoc)
        {
            if (targetDoc == null)
            {
                throw new System.ArgumentNullException("targetDoc", "GetFormattedString(): parameter must not be null");
            }

            MemoryStream ms = new MemoryStream();
            XmlTextWriter xtw = new XmlTextWriter(ms, Encoding.UTF8);

            // apply the indentation settings:
            xtw.Indentation = _indentation;
            xtw.IndentChar = _indentationChar;
            xtw.Formatting = _formatting;

            // WriteContentTo writes the document's child nodes, so any XML declaration in
            // targetDoc is written as it stands.
            targetDoc.WriteContentTo(xtw);
            // Close flushes the writer into ms, so ToArray must follow it or the tail of the
            // output is missing. ToArray still works on a closed MemoryStream.
            xtw.Close();

            byte[] buffer = ms.ToArray();

            // skip the byte order mark that the UTF-8 writer puts at the beginning
            // of the stream:
            int preambleLength = Encoding.UTF8.GetPreamble().Length;
            string returnString = new UTF8Encoding().GetString(buffer, preambleLength, buffer.GetLength(0) - preambleLength);

            return returnString;
        }
    }
}

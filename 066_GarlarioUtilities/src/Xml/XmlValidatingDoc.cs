using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;

using Garlario.LoggerWrapper;

namespace Garlario.Utilities.Xml

{
    /// <summary>
    /// Derives from XmlDocument and adapts XML validation.
    /// </summary>

    public class XmlValidatingDoc : XmlDocument

    {
        private string _xsd;
        private bool _blError;
        private string _strError;

        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="xsd">Schema file name</param>
        private XmlValidatingDoc(string xsd)

        {
            _xsd = xsd;
            _blError = false;
            _strError = "";
        }

        /// <summary>
        /// Constructs an XmlValidatingDoc
        /// </summary>
        /// <param name="plainSchemaFileName">The plain name of the schema file. E.g. "myschema.xsd"</param>
        /// <param name="relativePathHeader">In case of the relative/in-application path scheme used, the 
        /// relative location</param>
        public XmlValidatingDoc(string plainSchemaFileName, string relativePathHeader) : this(plainSchemaFileName)
        {
            // An empty header leaves the bare file name, which the file open below resolves
            // against the current directory.
            if (relativePathHeader == null)
            {
                throw new ArgumentNullException("Parameter 'relativePatHeader' must not be null!");
            }

            if (relativePathHeader.Length > 0)
            {
                // Either form gives the same path, e.g. "schemas" or "schemas\" with "a.xsd" both
                // yield "schemas\a.xsd".
                if (relativePathHeader.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    // caller's given path already ends with the separator char, so work with it as is
                    _xsd = relativePathHeader + _xsd;
                }
                else
                {
                    _xsd = relativePathHeader + Path.DirectorySeparatorChar + _xsd;
                }
            }
        }

        /// <summary>
        /// Indicates if any error occured.
        /// </summary>
        public bool blError
        {
            get { return _blError; }
        }

        /// <summary>
        /// Gets any error message caught/raised.
        /// </summary>
        public string strError
        {
            get { return _strError; }
        }

        /// <summary>
        /// Check whether element from xpath is present and has a value.
        /// If present, return its value.
        /// Otherwise return the input defaultValue.
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string SelectSingleNodeText(
            string xpath, string defaultValue)
        {
            // An element that exists but has no text yields an empty string, not defaultValue.
            XmlNode node = SelectSingleNode(xpath);
            string result = String.Empty;
            if (node == null)
            {
                result = defaultValue;
            }
            else
            {
                result = node.InnerText;
            }

            return result;
        }

        /// <summary>
        /// Gets the directory where the specific assembly is located.
        /// </summary>
        /// <param name="type">Type whose assembly path shall be retrieved.</param>
        /// <returns></returns>
        public static String GetAssemblyPath(Type type)

        {
            String AssemblyPath = "";

            // On failure the warning is logged and an empty string is returned.
            try
            {
                FileInfo fi = new FileInfo(new Uri(Assembly.GetAssembly(type).CodeBase).LocalPath);
                AssemblyPath = fi.DirectoryName;
            }
            catch (Exception e)
            {
                Log.LogWarn("Exception caught", e);
            }

            // A non-empty result always ends with the separator so callers can append a file name
            // directly.
            if (AssemblyPath != "")
            {
                AssemblyPath += Path.DirectorySeparatorChar;
            }

            return AssemblyPath;

        }

        /// <summary>
        /// Loads an xml document from file.
        /// </summary>
        /// <param name="file">File to be loaded.</param>
        public override void Load(string file)

        {
            // The file's text is passed to LoadXml so that file loads are validated too. Failures
            // are recorded in blError and strError instead of thrown.
            try
            {
                using (StreamReader sr = new StreamReader(file))
                {
                    LoadXml(sr.ReadToEnd());
                }
            }
            catch (Exception e)
            {
                _blError = true;
                // This replaces strError, whereas LoadXml appends to it.
                _strError = e.Message;
            }
        }

        /// <summary>
        /// Loads an xml document and validates it against _xsd.
        /// </summary>
        /// <param name="xml">Contents of the xml document to load.</param>
        public override void LoadXml(string xml)

        {
            XmlReader xr = null;

            string localschemafilename;

            try
            {
                localschemafilename = _xsd;

                Log.LogDebug("Validating against " + localschemafilename);

                // The text is re-encoded as UTF-8 bytes before it is parsed.
                MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(xml));

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
                settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;



                using (FileStream xsdFileStream = new FileStream(localschemafilename, FileMode.Open, FileAccess.Read))
                {
                    XmlSchemaSet xss = new XmlSchemaSet();
                    XmlSchema myschema = XmlSchema.Read(xsdFileStream, null);
                    xss.Add(myschema);

                    // Only the direct includes of the main schema are loaded. An import or
                    // redefine in this list fails the cast, and the exception is recorded below as
                    // an error.
                    foreach (XmlSchemaObject inc in myschema.Includes)
                    {
                        XmlSchemaInclude schemaInclude = (XmlSchemaInclude)inc;
                        // An include location is taken as relative to the main schema's folder,
                        // e.g. "schemas\main.xsd" with "types.xsd" gives "schemas\types.xsd", and
                        // "main.xsd" gives "types.xsd".
                        schemaInclude.SchemaLocation = Path.Combine(Path.GetDirectoryName(_xsd), schemaInclude.SchemaLocation);
                        Log.LogDebug("Loading current schema include location " + schemaInclude.SchemaLocation);
                        FileStream includeStream = new FileStream(schemaInclude.SchemaLocation, FileMode.Open, FileAccess.Read);
                        XmlSchema myinclude = XmlSchema.Read(includeStream, null);
                        xss.Add(myinclude);
                    }


                    // Schema errors throw here and are recorded by the catch below.
                    xss.Compile();

                    settings.Schemas.Add(xss);
                    settings.ValidationEventHandler += new ValidationEventHandler(SchemaValidationHandler);

                    xr = XmlReader.Create(ms, settings);
                    Load(xr);
                }


            }
            catch (Exception e)
            {
                _blError = true;
                // Messages are appended with no separator, so several errors run together in
                // strError.
                _strError += e.Message;

            }
            finally
            {
                if (xr != null)
                {
                    xr.Close();
                }
            }

        }

        /// <summary>
        /// Handles validation errors.
        /// </summary>
        /// <param name="sender">Object which fired the event</param>
        /// <param name="args">ValidationEventArgs of the event.</param>
        public void SchemaValidationHandler(object sender, ValidationEventArgs args)

        {
            // Warnings are reported too (ReportValidationWarnings), and this handler counts them
            // as errors.
            _blError = true;
            _strError += args.Message;

            Log.LogError(String.Format("Error reading xml stream:{0}", args.Message), args.Exception);
        }

    }
}

using System;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Collections;

namespace Garlario.Utilities.Xml
{
	/// <summary>
	/// Helps to validate XML files against their schema by a very simple call.
	/// </summary>
	public class XmlSchemaValidator
	{

		private string _validatingErrors = "";
		private Hashtable _lineNumberToErrorTextHash = new Hashtable();
		
		/// <summary>
		/// Constructor - needs XML file name.
		/// </summary>
		/// <param name="xmlFileName">The name of the XML file to validate.</param>
		public XmlSchemaValidator(string xmlFileName)
		{
			if (xmlFileName == null)
			{
				throw new ArgumentNullException("Parameter 'xmlFileName' must not be null!");
			}

			if (xmlFileName.Length == 0)
			{
				throw new ArgumentException("Parameter 'xmlFileName' must not be an empty string!");
			}

			// The path is made absolute once, so later changes of the current directory do not
			// affect which file is validated.
			string fullXMLFilePath = Path.GetFullPath(xmlFileName);

			if (!System.IO.File.Exists(fullXMLFilePath))
			{
				throw new ArgumentException("Parameter 'xmlFileName' is invalid. File '" + xmlFileName + "' doesn't exist!");
			}
			_xmlFileName = fullXMLFilePath;
		}
      
		/// <summary>
		/// Gives the name of the XML file validated by this instance.
		/// </summary>
		public string XmlFileName
		{
			get
			{
				return _xmlFileName;
			}
		}

		/// <summary>
		/// Shows if a document is valid or not.
		/// </summary>
		public bool DocumentValid
		{
			get
			{
				return _documentValid;
			}
		}

		/// <summary>
		/// Gives all validating errors for the validated XML document.
		/// </summary>
		public string ValidatingErrors
		{
			get
			{
				return _validatingErrors;
			}
		}

		/// <summary>
		/// Gives the XmlDocument representing the validated XML file. Is null, if document is not valid.
		/// </summary>
		public System.Xml.XmlDocument XmlDoc
		{
			get
			{
				return _xmlDoc;
			}
		}

		/// <summary>
		/// Gets line numbers in the XML and the corresponding error text.
		/// </summary>
		public Hashtable LineNumberToErrorTextHash
		{
			get
			{
				return _lineNumberToErrorTextHash;
			}
		}

		/// <summary>
		/// Validates an XML file.
		/// The validation results can approached using "ValidatingErrors", "XmlDoc", and "DocumentValid".
		/// </summary>
		public bool ValidateXmlFile()
		{
			// Results of an earlier run are reset, but entries in the line-number table are kept.
			_xmlDoc = null;
			_documentValid = true;
			_validatingErrors = "";
			bool result;
            // Load the Xml file
            XmlTextReader xtr = new XmlTextReader(this.XmlFileName);
            // The text reader resolves no external resources.
            xtr.XmlResolver = null;

            // Create a ValidatingReader object
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            // With a handler attached, validation problems arrive here instead of being thrown.
            settings.ValidationEventHandler += new ValidationEventHandler(this.ValidationEventHandler);
            // Assign the event handler to catch validation errors

            XmlReader vr = XmlReader.Create(xtr, settings);
        
			try
			{
				// Just parse the document
                this._xmlDoc = new XmlDocument();
                
                this._xmlDoc.Load(vr); 
			}
			catch (XmlException xe)
			{
				// Only well-formedness errors reach this catch; other exceptions propagate after
				// the reader is closed in the finally block.
				_documentValid = false;
				_validatingErrors += "Line " + xe.LineNumber + ": " + xe.Message;
				if (null != _xmlDoc)
				{
					_xmlDoc = null;
				}
			}
			finally
			{
				vr.Close();
            }
      
			result = _documentValid;
			return result;
      
		}

		/// <summary>
		/// Handler for validation errors and warnings.
		/// </summary>
		private void ValidationEventHandler(object sender, ValidationEventArgs args)
		{
			// Warnings are ignored here and do not make the document invalid.
			if (XmlSeverityType.Error == args.Severity)
			{
				_validatingErrors += string.Format("{0}Error : {1}{2}", Environment.NewLine, args.Message, Environment.NewLine);
				_documentValid = false;

				// are we dealing with a validation error for which there happen 2 consequtive messages and one of them contains some line number at its end?
				string message = args.Message;
				string magicIdentifier = "An error occurred at file:";

				int magicIdentifierPos = message.LastIndexOf(magicIdentifier);
				// A marker at position 0 is not parsed. For a message "Text. An error occurred at
				// file:...(12, 5)." the stored text is "Text." and the line is 12.
				if (magicIdentifierPos > 0)
				{
                    // get the contents after the magic string
                    string xsdError          = args.Message.Substring(0, magicIdentifierPos-1);
                    string trailingXMLPart   = args.Message.Substring(magicIdentifierPos + magicIdentifier.Length);
					    magicIdentifierPos       = trailingXMLPart.LastIndexOf("(");
					    trailingXMLPart          = trailingXMLPart.Substring(magicIdentifierPos+1);
					    string[] lineAndColArr   = trailingXMLPart.Split(",".ToCharArray());
					    string lineNo            = lineAndColArr[0].Trim();
					    // A non-numeric line part makes this throw, and the exception leaves
					    // ValidateXmlFile.
					    uint uintLineNo          = Convert.ToUInt32(lineNo);

					    // if there is no entry in the hash table for this line number yet, include it
					    if (!_lineNumberToErrorTextHash.ContainsKey(uintLineNo))
					    {
						    _lineNumberToErrorTextHash.Add(uintLineNo, xsdError);
					    }
				    }
			    }
			}

		private string _xmlFileName;
		
		private bool _documentValid;
		/// <summary>
		/// The resulting XmlDocument representing the validated XML file. 
		/// Is null, if XmlValidator::ValidateXmlFile did not succeed.
		/// </summary>
		private XmlDocument _xmlDoc;
	}
}

using System;
using System.Reflection;
using System.Globalization;
using System.IO;

namespace Garlario.ErrorHandling
{
	//Attribute class needed for the error dialogue.
	/// <summary>
	/// Constant attribute for the merging process.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal class MergeField : Attribute
	{
		/// <summary>
		/// The flag is set only in the constructor and has no setter, so each attribute instance
		/// always reports the same choice for the property it marks.
		/// </summary>
		private bool _merge;
		/// <summary>
		/// AttributeUsage limits this attribute to properties. Putting it on a field or class is a
		/// compile error.
		/// </summary>
		public bool Merge
		{
			get{return _merge;}
		}
		/// <summary>
		/// Sets the merge attribute.
		/// </summary>
		/// <param name="merge">Sets the merge attribute to true or false.</param>
		public MergeField(bool merge)
		{
			// The value passed is stored unchanged. Both true and false are valid choices.
			_merge = merge;
		}
		/// <summary>
		/// This constructor is private, so an attribute declaration cannot use it. Every use must
		/// state the flag, as in [MergeField(true)] or [MergeField(false)].
		/// </summary>
		private MergeField(){}
	}

	/// <summary>
	/// Constants class for storing static constants of the framework.
	/// </summary>
	internal class Constants
	{
		/// <summary>
		/// Path and filename of the garlario content XML file.
		/// </summary>
		public const string XML_FILE_GARLARIO = "Garlario.ErrorHandling.Content.xml";

		/// <summary>
		/// Path and filename of the garlario content difference XML file.
		/// </summary>
		public const string XML_FILE_CUSTOM = "Garlario.ErrorHandling.CustomContent.xml";
		/// <summary>
		/// Path and filename of the garlario content xml schema file.
		/// </summary>
		public const string XML_SCHEMA = "Garlario.ErrorHandling.ContentSchame.xsd";
		/// <summary>
		/// Path and file of the history xml file.
		/// </summary>
		public const string XML_FILE_HISTORY = "Garlario.ErrorHandling.History.xml";
		/// <summary>
		/// Path of the default xml file in case user assemblies cannot be accessed for some reason.
		/// </summary>
		public static string XML_FILE_DEFAULT_PATH = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),@"Garlario\Garlario Error Handling\v1.0\");

		/// <summary>
		/// Culture independent DateTimeFormatter string.
		/// </summary>
		public static DateTimeFormatInfo DEFAULT_DATETIME_FORMAT = new CultureInfo("en-US", false).DateTimeFormat;

		/// <summary>
		/// Root element of the XML file.
		/// </summary>
		public const string root = "MessageItems";

		/// <summary>
		/// MessageItem element of the XML file.
		/// </summary>
		public const string MESSAGE_ITEM = "MessageItem";

		/// <summary>
		/// Error id of a MessageItem element.
		/// </summary>
		public const string ERROR_ID = "errorID";

		/// <summary>
		/// Description member of a MessageItem element.
		/// </summary>
		public const string DESCRIPTION = "Description";

		/// <summary>
		/// DescriptionRTF member of a MessageItem element.
		/// </summary>
		public const string DESCRIPTION_RTF = "DescriptionRTF";

		/// <summary>
		/// Reason member of a MessageItem element.
		/// </summary>
		public const string REASON = "Reason";

		/// <summary>
		/// ReasonRTF member of a MessageItem element.
		/// </summary>
		public const string REASON_RTF = "ReasonRTF";

		/// <summary>
		/// Solution member of a MessageItem element.
		/// </summary>
		public const string SOLUTION = "Solution";

		/// <summary>
		/// SolutionRTF member of a MessageItem element.
		/// </summary>
		public const string SOLUTION_RTF = "SolutionRTF";

		/// <summary>
		/// Application member of a MesssageItem element.
		/// </summary>
		public const string APPLICATION = "Application";

		/// <summary>
		/// Module member of a MesssageItem element.
		/// </summary>
		public const string MODULE = "Module";

		/// <summary>
		/// HelpID member of a MesssageItem element.
		/// </summary>
		public const string HELP_ID = "HelpID";

		/// <summary>
		/// Icon member of a MessageItem element.
		/// </summary>
		public const string ICON = "icon";

		/// <summary>
		/// button1 member of a MessageItem element.
		/// </summary>
		public const string BUTTON1 = "button1";

		/// <summary>
		/// button2 member of a MessageItem element.
		/// </summary>
		public const string BUTTON2 = "button2";

		/// <summary>
		/// button3 member of a MessageItem element.
		/// </summary>
		public const string BUTTON3 = "button3";

		/// <summary>
		/// button4 member of a MessageItem element.
		/// </summary>
		public const string BUTTON4 = "button4";

		/// <summary>
		/// button5 member of a MessageItem element.
		/// </summary>
		public const string BUTTON5 = "button5";

		/// <summary>
		/// default button member of the MessageItem element.
		/// </summary>
		public const string DEFAULT_BUTTON = "defaultButton";

		/// <summary>
		/// Timeout member of a MessageItem element.
		/// </summary>
		public const string TIMEOUT = "TimeOut";

		/// <summary>
		/// Mandatory message member of a MessageItem element.
		/// </summary>
		public const string MANDATORY_MESSGAE = "MandatoryMessage";

		/// <summary>
		/// Modal member of a MessageItem element.
		/// </summary>
		public const string MODAL = "Modal";

		/// <summary>
		/// RequiresSignature member of a MessageItem element.
		/// </summary>
		public const string REQUIRES_SIGNATURE = "RequiresSignature";

		/// <summary>
		/// LinkLabelCollection root member of a MessageItem element.
		/// </summary>
		public const string LINK_LABEL_ROOT = "LinkLabel";

		/// <summary>
		/// LinkLabel member of a MessageItem element.
		/// </summary>
		public const string LINK_LABEL_NAME = "LinkLabel";

		/// <summary>
		/// LinkLabel destination member of a MessageItem element.
		/// </summary>
		public const string LINK_LABEL_DESTINATION = "LinkLabelDestination";

		/// <summary>
		/// LinkLabel destination type member of a MessageItem element.
		/// </summary>
		public const string LINK_TYPE = "LinkType";

		/// <summary>
		/// CreationDateTime member of a MessageItem element.
		/// </summary>
		public const string CREATE_DATETIME = "CreateDateTime";

		/// <summary>
		/// The width of the error handling form.
		/// </summary>
		public const string WIDTH = "Width"; 

		/// <summary>
		/// The height of the error handling form.
		/// </summary>
		public const string HEIGHT = "Height"; 

		/// <summary>
		/// The switch to enable the auto resize behaviour of the dialog.
		/// </summary>
		public const string ALLOW_AUTO_RESIZE = "AllowAutoResize"; 


		//History-Class

		/// <summary>
		/// Number of max messages stored in the circular history file.
		/// </summary>
		public const int NUMBER_OF_HISTORY_MESSAGES = 20;

		//Used for registration with evoware
		public const string EVOWARE_REGISTRATION_FILENAME = "Garlario.RegistrationWizard.Config.xml";
		/// <summary>
		/// This is a bare file name with no folder. Whoever opens it must combine it with a
		/// directory, like the other file names in this class.
		/// </summary>
		public const string EVOWARE_EVOM_FILENAME = "evom.ini";
	}
}

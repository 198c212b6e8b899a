using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// Holds the content of an error message, including the help labels shown with it.
    /// Data widget production code should handle these in data-driven way.
    /// </summary>
    [ComVisible(false)]
    public sealed class ErrorMessageData : ICloneable
    {
        /// <summary>
        /// Gets or sets the challenge ID.
        /// </summary>
        [MergeField(true)]
        public string ChallengeID
        {
            get
            {
                return _challengeID;
            }
            set
            {
                _challengeID = value;
            }
        }

        /// <summary>
        /// Gets the copy of the data the <see cref="ErrorMessageData"/> class was initialized with.
        /// </summary>
        [MergeField(false)]
        public ErrorMessageData ErrorMessageDataOriginalData
        {
            get
            {
                return _errorMessageDataoriginal;
            }

            set
            {
                _errorMessageDataoriginal = value;
            }
        }

        /// <summary>
        /// Gets the data read from the content XML file for this error, or <see langword="null"/> if there is none.
        /// </summary>
        [MergeField(false)]
        public ErrorMessageData ErrorMessageDataGarlarioData
        {
            get
            {
                return _errorMessageDataGarlarioOverriden;
            }
        }

        /// <summary>
        /// Gets the data read from the customized content XML file for this error, or <see langword="null"/> if there is none.
        /// </summary>
        [MergeField(false)]
        public ErrorMessageData ErrorMessageDataCustomerData
        {
            get
            {
                return _errorMessageDataCustomerOverridden;
            }
        }

        /// <summary>
        /// Gets the time and date the instance of the <see cref="ErrorMessageData"/> class was initialized.
        /// </summary>
        [MergeField(false)]
        public DateTime CreateDateTime
        {
            get
            {
                return _dateTimeCreated;
            }
        }

        /// <summary>
        /// Gets or sets the error ID.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public string ErrorID
        {
            get
            {
                return _errorID;
            }
            set
            {
                _errorID = value;
            }
        }

        /// <summary>
        /// This is a read-only property to get the error id that is stored inside this instance or none, if there is no
        /// error id set inside this instance.
        /// </summary>
        [MergeField(false)]
        public string ErrorIDOrNoneText
        {
            get
            {
                if (String.IsNullOrEmpty(_errorID))
                {
                    return "None";
                }
                else
                {
                    return _errorID;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the application.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public string Application
        {
            get
            {
                return _applicationName;
            }
            set
            {
                _applicationName = value;
            }
        }

        /// <summary>
        /// Gets or sets the module name without any directory separators, if a module contains sub-directories
        /// use "." as a separator.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public string Module
        {
            get
            {
                return _moduleName;
            }
            set
            {
                _moduleName = value;
            }
        }

        /// <summary>
        /// Gets or sets description text to be shown in the error dialog.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(true)]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Gets or sets description text RTF format.
        /// </summary>
        [MergeField(true)]
        public string DescriptionRTF
        {
            get
            {
                return _descriptionRTF;
            }
            set
            {
                _descriptionRTF = value;
            }
        }

        /// <summary>
        /// Gets or sets reason text to be shown in the error dialog.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(true)]
        public string Reason
        {
            get
            {
                return _reason;
            }
            set
            {
                _reason = value;
            }
        }

        /// <summary>
        /// Gets or sets reason text RTF format.
        /// </summary>
        [MergeField(true)]
        public string ReasonRTF
        {
            get
            {
                return _reasonRTF;
            }
            set
            {
                _reasonRTF = value;
            }
        }

        /// <summary>
        /// Gets or sets solution text to be shown in the error dialog.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(true)]
        public string Solution
        {
            get
            {
                return _solution;
            }
            set
            {
                _solution = value;
            }
        }

        /// <summary>
        /// Gets or sets solution text RTF format.
        /// </summary>
        [MergeField(true)]
        public string SolutionRTF
        {
            get
            {
                return _solutionRTF;
            }
            set
            {
                _solutionRTF = value;
            }
        }

        /// <summary>
        /// Gets or sets if the error message should automatically calculate its 'best-fit'
        /// width and height once it is shown.
        /// </summary>
        [MergeField(true)]
        public bool AllowAutoResize
        {
            get
            {
                return _allowAutoResize;
            }
            set
            {
                _allowAutoResize = value;
            }
        }

        /// <summary>
        /// Gets or sets the height that should be used to show the error message, you'll
        /// have to test yourself the maximum allowed height that fits on the screen, the
        /// error dialog will allow much more height than it is practical. Preferably use
        /// this property to decrease the height and let the dialog 'grow' it self with the
        /// given information.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(true)]
        public int? Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        /// <summary>
        /// Gets or sets the width that should be used to show the error message, will
        /// proliferate to the minimum size of the <see cref="ErrorWindow.pictureBox"/> and the <see cref="ErrorWindow.panelGarlario"/> container if defined.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(true)]
        public int? Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of label helps that should be shown on the error dialog.
        /// </summary>
        [MergeField(true)]
        public List<HelpLabel> HelpLabels
        {
            get
            {
                return _helpLabels;
            }
            set
            {
                _helpLabels = value;
            }
        }

        /// <summary>
        /// Gets or sets the icon that should be shown on the top left corner of the error
        /// message.  Icons can be part of the library DLL and loaded from a stream or loaded
        /// from a file using a "rooted path" path.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(true)]
        public System.Drawing.Image Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="Icon"/> image converted to a <see cref="System.Drawing.Icon"/>, e.g. to set it as
        /// the icon of a window.
        /// </summary>
        public Icon IconAsIcon
        {
            get
            {
                // With no image set, there is no icon. Otherwise a new bitmap and icon handle are
                // created and released on each access.
                if (Icon == null)
                {
                    return null;
                }
                using (Bitmap iconAsBitmap = new Bitmap(Icon))
                {
                    IntPtr iconHandle = iconAsBitmap.GetHicon();
                    try
                    {
                        using (System.Drawing.Icon handleIcon = System.Drawing.Icon.FromHandle(iconHandle))
                        {
                            return (System.Drawing.Icon)handleIcon.Clone();
                        }
                    }
                    finally
                    {
                        if (Environment.OSVersion.Platform == PlatformID.Win32NT) DestroyIcon(iconHandle);
                    }
                }
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Gets or sets the name or path of the icon. Once you define this property, make sure to also define the <see cref="Icon"/>
        /// accordingly as this property is NOT evaluated automatically.
        /// </summary>
        [MergeField(true)]
        public string IconPathOrName
        {
            get
            {
                return _iconPathOrItem;
            }

            set
            {
                _iconPathOrItem = value;
            }
        }

        /// <summary>
        /// Gets or sets the first button text that should be shown on the error dialog.
        ///
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public string ButtonText1
        {
            get
            {
                return _buttonText1;
            }
            set
            {
                _buttonText1 = value;
            }
        }

        /// <summary>Gets or sets the second button text that should be shown on the error dialog.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public string ButtonText2
        {
            get
            {
                return _buttonText2;
            }
            set
            {
                _buttonText2 = value;
            }
        }

        /// <summary>
        /// Gets or sets the thrid button text that should be shown on the error dialog.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public string ButtonText3
        {
            get
            {
                return _buttonText3;
            }
            set
            {
                _buttonText3 = value;
            }
        }

        /// <summary>
        /// Gets or sets the fourth button text that should be shown on the error dialog.
        /// </summary>
        [MergeField(false)]
        public string ButtonText4
        {
            get
            {
                return _buttonText4;
            }
            set
            {
                _buttonText4 = value;
            }
        }

        /// <summary>
        /// Gets or sets the fifth button text that should be shown on the error dialog.
        /// </summary>
        [MergeField(false)]
        public string ButtonText5
        {
            get
            {
                return _buttonText5;
            }
            set
            {
                _buttonText5 = value;
            }
        }

        /// <summary>
        /// Gets or sets the default button text.  Once the error dialog is shown, the button that
        /// has the text that is defined in this property will be focused by default.
        /// </summary>
        [MergeField(false)]
        public string DefaultButtonText
        {
            get
            {
                return _defaultButtonText;
            }
            set
            {
                _defaultButtonText = value;
            }
        }

        /// <summary>
        /// Gets or sets the numeric button value that will be returned by the error dialog that
        /// is associated with the ButtonText1.
        /// 
        /// NOTE: Currently this property cannot be set as each button label refers to a static value
        /// returned for it.  So ButtonText1 will always return with a value of 1, ButtonText2 with a
        /// values fo 2 and so on.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public uint ButtonResult1
        {
            get
            {
                return _buttonResult1;
            }
        }

        /// <summary>
        /// Gets or sets the numeric button value that will be returned by the error dialog that
        /// is associated with the ButtonText2.
        /// 
        /// NOTE: Currently this property cannot be set as each button label refers to a static value
        /// returned for it.  So ButtonText1 will always return with a value of 1, ButtonText2 with a
        /// values fo 2 and so on.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public uint ButtonResult2
        {
            get
            {
                return _buttonResult2;
            }
        }

        /// <summary>
        /// Gets or sets the numeric button value that will be returned by the error dialog that
        /// is associated with the ButtonText3.
        /// 
        /// NOTE: Currently this property cannot be set as each button label refers to a static value
        /// returned for it.  So ButtonText1 will always return with a value of 1, ButtonText2 with a
        /// values fo 2 and so on.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public uint ButtonResult3
        {
            get
            {
                return _buttonResult3;
            }
        }

        /// <summary>
        /// Gets or sets the numeric button value that will be returned by the error dialog that
        /// is associated with the ButtonText4.
        /// 
        /// NOTE: Currently this property cannot be set as each button label refers to a static value
        /// returned for it.  So ButtonText1 will always return with a value of 1, ButtonText2 with a
        /// values fo 2 and so on.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public uint ButtonResult4
        {
            get
            {
                return _buttonResult4;
            }
        }

        /// <summary>
        /// Gets or sets the numeric button value that will be returned by the error dialog that
        /// is associated with the ButtonText5.
        /// 
        /// NOTE: Currently this property cannot be set as each button label refers to a static value
        /// returned for it.  So ButtonText1 will always return with a value of 1, ButtonText2 with a
        /// values fo 2 and so on.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(false)]
        public uint ButtonResult5
        {
            get
            {
                return _buttonResult5;
            }
        }

        /// <summary>
        /// Gets or sets whether the error dialog should be shown modal or modeless.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(true)]
        public bool ModalMessage
        {
            get
            {
                return _modalMessage;
            }
            set
            {
                _modalMessage = value;
            }
        }

        /// <summary>
        /// Gets or sets the time-out in seconds after which the message will close itself.
        /// </summary>
        [MergeField(false)]
        public int TimeOut
        {
            get
            {
                return _timeOut;
            }
            set
            {
                _timeOut = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the message is mandatory and the check-box to not show it
        /// again should be hidden.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </summary>
        [MergeField(true)]
        public bool MandatoryMessage
        {
            get
            {
                return _mandatoryMessage;
            }
            set
            {
                _mandatoryMessage = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the user has to type in his/her signature.
        /// </summary>
        [MergeField(true)]
        public bool RequiresSignature
        {
            get
            {
                return _requiresSignature;
            }
            set
            {
                _requiresSignature = value;
            }
        }

        /// <summary>
        /// Gets or sets the help ID that will be passed to the HTML help call if provided
        /// at all.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        ///
        /// NOTE: The HTML Help ID is defined in the file "ItemID.h" in the Main_V1_0_0\HTLMHelpWizard\<Language>\ directory.
        /// The format of the defintion inside that file goes as followed:
        /// \#define module_<module name>_errorID_<eroorID>                   <numeric value>
        /// the <errorID> has to be lower-case this is not checked by the compiler and may lead to erroneous registration
        /// of the ID. Use this value now for the "HTML Help ID" value of the "Instrument -> Error" section
        /// </summary>
        [MergeField(true)]
        public uint HelpID
        {
            get
            {
                return _helpID;
            }
            set
            {
                _helpID = value;
            }
        }

        /// <summary>
        /// Gets or sets the path to the help file. The Garlario.ErrorHandling.DLL will look for contents in
        /// <CurrentDirectory>\Help\.
        /// </summary>
        [MergeField(true)]
        public string helpFileLocation
        {
            get
            {
                return _helpFileLocation;
            }
            set
            {
                _helpFileLocation = value;
            }
        }

        /// <summary>
        /// Gets or sets the wrapped window handle of the parent window to respect for setting forms' parent windows.
        /// </summary>
        [MergeField(false)]
        public WindowHandleContainer ParentWindow
        {
            get
            {
                return _parentWindowHandleContainer;
            }
        }

        /// <summary>
        /// Gets or sets that the buttons inside this instance shall be handled like Windows Form Message Box Buttons. Predefined
        /// buttons may be set using the <see cref="ButtonText1"/> to <see cref="ButtonText5"/> properties but the return result
        /// may not be set. The return result is then handled like the Windows Message Box returns the result.
        /// </summary>
        [MergeField(true)]
        public bool WindowsMessageBoxButtons
        {
            get
            {
                return _WindowsMessageBoxButtons;
            }
            set
            {
                _WindowsMessageBoxButtons = value;
            }
        }

        /// <summary>
        /// Gets a value whether there is customer specific data available for <see cref="ErrorID"/> or not.
        /// </summary>
        [MergeField(false)]
        public bool IsCustomDataPresent
        {
            get
            {
                // Each access reads and parses the customized content file from disk. It returns
                // true only when the file exists and has an entry for this error ID.
                ErrorMessageData customData = ErrorMessageData.GetInstance(Path.Combine(XMLFilePathHandler.CustomXMLPath, "Garlario.ErrorHandling.CustomContent.xml"), false, ErrorID, _descriptionParams, _reasonParams, _solutionParams);
            
                if (customData == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Gets a value containing the default button index that should
        /// be set as the focused/selected button on the dialog when it is
        /// shown
        /// </summary>
        [MergeField(false)]
        public uint DefaultButtonIndex
        {
            get
            {
                // The checks run from button 1 to button 5, so when two buttons share a text, the
                // lower index wins. For example, with "OK" on buttons 2 and 4, the result is 2. An
                // empty button text never matches. 0 means no button carries the default text.
                if (!string.IsNullOrEmpty(ButtonText1) && ButtonText1.Equals(DefaultButtonText))
                {
                    return 1;
                }
                if (!string.IsNullOrEmpty(ButtonText2) && ButtonText2.Equals(DefaultButtonText))
                {
                    return 2;
                }
                if (!string.IsNullOrEmpty(ButtonText3) && ButtonText3.Equals(DefaultButtonText))
                {
                    return 3;
                }
                if (!string.IsNullOrEmpty(ButtonText4) && ButtonText4.Equals(DefaultButtonText))
                {
                    return 4;
                }
                if (!string.IsNullOrEmpty(ButtonText5) && ButtonText5.Equals(DefaultButtonText))
                {
                    return 5;
                }
                //default unknown button
                return 0;
            }
        }

        #region private attributes

        private string _challengeID;
        private ErrorMessageData _errorMessageDataoriginal;
        private ErrorMessageData _errorMessageDataGarlarioOverriden;
        private ErrorMessageData _errorMessageDataCustomerOverridden;
        private DateTime _dateTimeCreated;
        private string _errorID;
        private string _description;
        private string _descriptionRTF;
        private string _applicationName;
        private string _moduleName;
        private string _reason;
        private string _reasonRTF;
        private string _solution;
        private string _solutionRTF;
        private bool _allowAutoResize;
        private int? _height;
        private int? _width;
        private object[] _descriptionParams;
        private object[] _solutionParams;
        private object[] _reasonParams;
        private List<HelpLabel> _helpLabels;
        private System.Drawing.Image _icon;
        private string _iconPathOrItem;
        private string _buttonText1;
        private string _buttonText2;
        private string _buttonText3;
        private string _buttonText4;
        private string _buttonText5;
        private string _defaultButtonText;
        private bool _modalMessage;
        private int _timeOut;
        private bool _mandatoryMessage;
        private bool _requiresSignature;
        private uint _helpID;
        private string _helpFileLocation;
        private WindowHandleContainer _parentWindowHandleContainer;
        private bool _WindowsMessageBoxButtons;

        // Return value for the dialog DO NOT CHANGE WITHOUT REASON
        private uint _buttonResult1 = 1, _buttonResult2 = 2, _buttonResult3 = 3, _buttonResult4 = 4, _buttonResult5 = 5;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorMessageData"/> class with the provided information.
        /// </summary>
        /// <param name="errorID">The error ID as defined in the Design-List Editor.</param>
        /// <param name="description">The description text to format using the provided parameters.</param>
        /// <param name="descriptionParams">The description parameters to apply to the description
        /// text using the string.Format() mechanism.</param>
        /// <param name="applicationName">The name of the application as defined in the Design-List Editor.</param>
        /// <param name="moduleName">The name of the module (sub-directories in Main_VX_X_X or a submodule)
        /// as defined in the Design-List Editor.</param>
        /// <param name="reason">The reason text to format using the provided parameters.</param>
        /// <param name="reasonParams">The reason parameters to apply to the reason
        /// text using the string.Format() mechanism.</param>
        /// <param name="solution">The sollution text to format using the provided parameters.</param>
        /// <param name="helpID"> the help ID to be passed to the help webpage call <see cref="helpFileLocation"/> if provided at all</param>
        /// <param name="helpFileLocation"> the help webpage to be shown 
        /// when the user requests more information.  This help file should be included into the help directory as an HTML_ persistent frame
        /// item.  It is the easiest and cleanest way to include the help web pages at the moment (05.Nov 2010). The Directory separator is   mandated as "/". </param>
        /// <param name="linkLabel1"> The <see cref="Label"/> to be used for the first HelpLabel Object that will be used in the error message form to show the webpage given in the specified link <see cref="LinkDestination"/> and the <see cref="LinkType"/>. </param>
        /// <param name="linkDestination1"> The <see cref="Destination"/> for the link label given in the <see cref="linkLabel1"/> to show the webpage. </param>
        /// <param name="linktype1"> The Enumeration element that defines the type of the link to generate (Weblink or File link) </param>
        /// <param name="linkLabel2"> The <see cref="Label"/> for the second HelpLabel object that will be used in the error message to show the webpage given in the specified link <see cref="LinkDestination"/> and the <see cref="LinkType"/></param>
        /// <param name="linkDestination2"><paramref name="linkLabel2"/> The <see cref="Destination"/> for the link label given in the <see cref="linkLabel2"/> to show the webpage.</param>
        /// <param name="linktype2"> The Enumeration element that defines the type of the link to generate (Weblink or File link)</param>
        /// <param name="icon">The string identifying the type of icon to use.  If the string is rooted
        /// path than the icon will be loaded from the specified path, if the icon string is not a
        /// rooted path the string will be matched against the <see cref="BuiltInIcons"/> enumeration
        /// to find the correct icon from the embedded icons the assembly contains.</param>
        /// <param name="button1">The text to set for the first button in the error dialog.</param>
        /// <param name="button2">The text to set for the second button in the error dialog.</param>
        /// <param name="button3">The text to set for the third button in the error dialog.</param>
        /// <param name="button4">The text to set for the fourth button in the error dialog.</param>
        /// <param name="button5">The text to set for the fifth button in the error dialog.</param>
        /// <param name="defaultButton">The number for the button that should be focused by
        /// default once the error dialog is shown.</param>
        /// <param name="timeOut">The time in seconds that shall elapse before the message times out. 0 = no timeout.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="mandatoryMessage">Whether the error message is mandatory, the check-box to not show
        /// it again will be hidden.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="modal">Whether the error message shall be shown modal or modeless.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="parentWindow">The wrapped <see cref="WindowHandleContainer"/> handle to the calling window. Use this handle to set the parent window.</param>
        /// <param name="requiresSignature">Whether the user has to type in his/her signature</param>
        /// 
        /// <remarks>
        /// An example for an icon path: "C:\CurrentDir" and the icon(file) is "information.ico".
        /// In this constructor an explicty path has to be mentioned. The path formatting is implementation specific.
        /// The path has to be rooted (eg: C:\\), but must not include the name of the icon(file).
        /// </remarks>
        ErrorMessageData(string errorID, string description, object[] descriptionParams,
            string applicationName, string moduleName,
            string reason, object[] reasonParams,
            string solution, object[] solutionParams,
            uint helpID, string helpFileLocation,
            string linkLabel1, string linkDestination1, LinkType linktype1,
            string linkLabel2, string linkDestination2, LinkType linktype2,
            string icon,
            /* button(s)*/
            string button1, string button2, string button3, string button4, string button5, int defaultButton,
            /* misc */
            int timeOut, bool mandatoryMessage, bool modal, IntPtr parentWindow, bool requiresSignature)
        {
            // ParseData must run first. It sets the texts, icon and help labels that the button
            // code and the XML merge below build on.
            ParseData(errorID, description, descriptionParams, applicationName, moduleName, reason, reasonParams, solution, solutionParams, helpID, helpFileLocation, linkLabel1, linkDestination1, linktype1, linkLabel2, linkDestination2, linktype2, icon, timeOut, mandatoryMessage, modal, parentWindow, requiresSignature);

            _buttonText1 = button1;
            _buttonText2 = button2;
            _buttonText3 = button3;
            _buttonText4 = button4;
            _buttonText5 = button5;
            // Any defaultButton outside 1 to 5, including 0 or a negative number, focuses the
            // first button.
            switch (defaultButton)
            {
                case 1:
                    _defaultButtonText = button1;
                    break;
                case 2:
                    _defaultButtonText = button2;
                    break;
                case 3:
                    _defaultButtonText = button3;
                    break;
                case 4:
                    _defaultButtonText = button4;
                    break;
                case 5:
                    _defaultButtonText = button5;
                    break;
                default:
                    _defaultButtonText = button1;
                    break;
            }
            // With false, the dialog returns the fixed results 1 to 5 for the buttons, not
            // DialogResult values.
            _WindowsMessageBoxButtons = false;
            // The XML merge must stay last, so that vendor and customer overrides apply on top of
            // the fully built instance. The clone taken inside it must also see complete data.
            _dateTimeCreated = DateTime.Now;
            //-- take a look if there is additional info on the SetupServer side for this message
            MergeWithXMLData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorMessageData"/> class with the provided information.
        /// </summary>
        /// <param name="errorID">The error ID as defined in the Design-List Editor.</param>
        /// <param name="description">The description text to format using the provided parameters.</param>
        /// <param name="descriptionParams">The description parameters to apply to the description
        /// text using the string.Format() mechanism.</param>
        /// <param name="applicationName">The name of the application as defined in the Design-List Editor.</param>
        /// <param name="moduleName">The name of the module (sub-directories in Main_VX_X_X or a submodule)
        /// as defined in the Design-List Editor.</param>
        /// <param name="reason">The reason text to format using the provided parameters.</param>
        /// <param name="reasonParams">The reason parameters to apply to the reason
        /// text using the string.Format() mechanism.</param>
        /// <param name="solution">The sollution text to format using the provided parameters.</param>
        /// <param name="helpID"> the help ID to be passed to the help webpage call <see cref="helpFileLocation"/> if provided at all</param>
        /// <param name="helpFileLocation"> the help webpage to be shown 
        /// when the user requests more information.  This help file should be included into the help directory as an HTML_ persistent frame
        /// item.  It is the easiest and cleanest way to include the help web pages at the moment (05.Nov 2010). The Directory separator is   mandated as "/". </param>
        /// <param name="linkLabel1"> The <see cref="Label"/> to be used for the first HelpLabel Object that will be used in the error message form to show the webpage given in the specified link <see cref="LinkDestination"/> and the <see cref="LinkType"/>. Also see: <see cref="HelpLabel"/>. If you are using the Visual Studio Windows Forms Designer, this property will be displayed in the designer data view do not confuse this with the Label property.</param>
        /// <param name="linkDestination1"> The <see cref="Destination"/> for the link label given in the <see cref="linkLabel1"/> to show the webpage. If you are using the Visual Studio Windows Forms Designer, this property will be displayed in the designer data view do not confuse this with the Destination property.</param>
        /// <param name="linktype1"> The Enumeration element that defines the type of the link to generate (Weblink or File link) If you are using the Visual Studio Windows Forms Designer, this property will be displayed in the designer data view do not confuse this with the LinkType property.</param>
        /// <param name="linkLabel2"> The <see cref="Label"/> for the second HelpLabel object that will be used in the error message to show the webpage given in the specified link <see cref="LinkDestination"/> and the <see cref="LinkType"/>. If you are using the Visual Studio Windows Forms Designer, this property will be displayed in the designer data view do not confuse this with the Label property.</param>
        /// <param name="linkDestination2"><paramref name="linkLabel2"/> The <see cref="Destination"/> for the link label given in the <see cref="linkLabel2"/> to show the webpage. If you are using the Visual Studio Windows Forms Designer, this property will be displayed in the designer data view do not confuse this with the Destination property.</param>
        /// <param name="linktype2"> The Enumeration element that defines the type of the link to generate (Weblink or File link) If you are using the Visual Studio Windows Forms Designer, this property will be displayed in the designer data view do not confuse this with the LinkType property.</param>
        /// <param name="icon">The string identifying the type of icon to use.  If the string is rooted
        /// path than the icon will be loaded from the specified path, if the icon string is not a
        /// rooted path the string will be matched against the <see cref="BuiltInIcons"/> enumeration
        /// to find the correct icon from the embedded icons the assembly contains. <para>If you are using the Visual Studio Windows Forms Designer, this property will be displayed in the designer data view do not confuse this with the Icon property.</para> </param>
        /// <param name="buttons">The type of buttons that shall be used for the error message.</param>
        /// <param name="defaultButton">The number for the button that should be focused by
        /// default once the error dialog is shown.</param>
        /// <param name="timeOut">The time in seconds that shall elapse before the message times out. 0 = no timeout.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="mandatoryMessage">Whether the error message is mandatory, the check-box to not show
        /// it again will be hidden.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="modal">Whether the error message shall be shown modal or modeless.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="parentWindow">The wrapped <see cref="WindowHandleContainer"/> handle to the calling window. Use this handle to set the parent window.</param>
        /// <param name="requiresSignature">Whether the user has to type in his/her signature. If you are using the Visual Studio Windows Forms Designer, this property will be displayed in the designer data view do not confuse this with the RequiresSignature property.</param>
        /// 
        /// <remarks>
        /// An example for an icon path: "C:\CurrentDir" and the icon(file) is "information.ico".
        /// In this constructor an explicty path has to be mentioned. The path formatting is implementation specific.
        /// The path has to be rooted (eg: C:\\), but must not include the name of the icon(file).
        /// </remarks>
        /// <seealso cref="HelpLabel"/>
        ErrorMessageData(string errorID, string description, object[] descriptionParams,
            string applicationName, string moduleName,
            string reason, object[] reasonParams,
            string solution, object[] solutionParams,
            uint helpID, string helpFileLocation,
            string linkLabel1, string linkDestination1, LinkType linktype1,
            string linkLabel2, string linkDestination2, LinkType linktype2,
            string icon,
            /* button(s) */
            MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton,
            /* misc */
            int timeOut, bool mandatoryMessage, bool modal, IntPtr parentWindow, bool requiresSignature)
        {
            ParseData(errorID, description, descriptionParams, applicationName, moduleName, reason, reasonParams, solution, solutionParams, helpID, helpFileLocation, linkLabel1, linkDestination1, linktype1, linkLabel2, linkDestination2, linktype2, icon, timeOut, mandatoryMessage, modal, parentWindow, requiresSignature);

            // Each case replaces the fixed results with DialogResult values. Buttons that a case
            // does not set keep null text and their default results. A value not listed here
            // leaves every button text null.
            switch (buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    _buttonText1 = "Abort";
                    _buttonResult1 = (uint)DialogResult.Abort;
                    _buttonText2 = "Retry";
                    _buttonResult2 = (uint)DialogResult.Retry;
                    _buttonText3 = "Ignore";
                    _buttonResult3 = (uint)DialogResult.Ignore;
                    break;
                case MessageBoxButtons.OK:
                    _buttonText1 = "OK";
                    _buttonResult1 = (uint)DialogResult.OK;
                    break;
                case MessageBoxButtons.OKCancel:
                    _buttonText1 = "OK";
                    _buttonResult1 = (uint)DialogResult.OK;
                    _buttonText2 = "Cancel";
                    _buttonResult2 = (uint)DialogResult.Cancel;
                    break;
                case MessageBoxButtons.RetryCancel:
                    _buttonText1 = "Retry";
                    _buttonResult1 = (uint)DialogResult.Retry;
                    _buttonText2 = "Cancel";
                    _buttonResult2 = (uint)DialogResult.Cancel;
                    break;
                case MessageBoxButtons.YesNo:
                    _buttonText1 = "Yes";
                    _buttonResult1 = (uint)DialogResult.Yes;
                    _buttonText2 = "No";
                    _buttonResult2 = (uint)DialogResult.No;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    _buttonText1 = "Yes";
                    _buttonResult1 = (uint)DialogResult.Yes;
                    _buttonText2 = "No";
                    _buttonResult2 = (uint)DialogResult.No;
                    _buttonText3 = "Cancel";
                    _buttonResult3 = (uint)DialogResult.Cancel;
                    break;
            }
            // Button1 is the fallback. Button2 or Button3 is used only when that button exists.
            // For example, MessageBoxButtons.OK with Button3 still focuses "OK".
            _defaultButtonText = _buttonText1;
            switch (defaultButton)
            {
                case MessageBoxDefaultButton.Button1:
                    _defaultButtonText = _buttonText1;
                    break;
                case MessageBoxDefaultButton.Button2:
                    if (_buttonText2 != null)
                    {
                        _defaultButtonText = _buttonText2;
                    }
                    break;
                case MessageBoxDefaultButton.Button3:
                    if (_buttonText3 != null)
                    {
                        _defaultButtonText = _buttonText3;
                    }
                    break;
            }
            // This marks the results as DialogResult values, so callers can tell them apart from
            // the plain 1 to 5 numbering.
            _WindowsMessageBoxButtons = true;
            _dateTimeCreated = DateTime.Now;
            //-- take a look if there is additional info on the SetupServer side for this message
            MergeWithXMLData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorMessageData"/> class with the provided information.
        /// </summary>
        /// <param name="node">the message item node to parse the information from</param>
        /// <param name="descriptionParams">The description parameters to apply to the description
        /// text using the string.Format() mechanism.</param>
        /// <param name="reasonParams">The reason parameters to apply to the reason
        /// text using the string.Format() mechanism.</param>
        /// <param name="solutionParam">The sollution text to format using the provided parameters.</param>
        /// as defined in the Design-List Editor.
        private ErrorMessageData(XmlNode node,
            object[] descriptionParams,
            object[] reasonParams,
            object[] solutionParam)
        {
            // The node must carry an errorID attribute. Without it, Attributes["errorID"] is null
            // and this line throws.
            _errorID = SetStringToAvoidNull(node.Attributes["errorID"].Value);
            _descriptionParams = descriptionParams;
            _reasonParams = reasonParams;
            _solutionParams = solutionParam;
            _helpLabels = new List<HelpLabel>();

            //-- description
            _descriptionRTF = GetXMLInfo("DescriptionRTF", node);
            // RTF texts are stored compressed in the XML and are written back compressed by
            // ToXMLNode. A missing element reaches Decompress as an empty string.
            _descriptionRTF = Compressor.Decompress(_descriptionRTF);
            _description = GetXMLInfo("Description", node);
            // The plain texts are formatted with the caller's parameters, so placeholders stored
            // in the XML are filled at load time.
            _description = FormatStringIfPossible(_description, _descriptionParams);

            //-- reason
            _reason = GetXMLInfo("Reason", node);
            _reason = FormatStringIfPossible(_reason, _reasonParams);
            _reasonRTF = GetXMLInfo("ReasonRTF", node);
            _reasonRTF = Compressor.Decompress(_reasonRTF);

            //-- solution
            _solution = GetXMLInfo("Solution", node);
            _solution = FormatStringIfPossible(_solution, _solutionParams);
            _solutionRTF = GetXMLInfo("SolutionRTF", node);
            _solutionRTF = Compressor.Decompress(_solutionRTF);

            //-- misc
            _applicationName = GetXMLInfo("Application", node);
            _moduleName = GetXMLInfo("Module", node);
            _helpID = 0;
            // TryParse sets the out value to 0 when it fails, so a missing or non-numeric HelpID
            // gives 0.
            UInt32.TryParse(GetXMLInfo("HelpID", node), out _helpID);
            _iconPathOrItem = GetXMLInfo("icon", node);
            ExtractIcon(_iconPathOrItem);

            //-- buttons
            _buttonText1 = GetXMLInfo("button1", node);
            _buttonText2 = GetXMLInfo("button2", node);
            _buttonText3 = GetXMLInfo("button3", node);
            _buttonText4 = GetXMLInfo("button4", node);
            _buttonText5 = GetXMLInfo("button5", node);
            _defaultButtonText = GetXMLInfo("defaultButton", node);
            // CreateDateTime is required. A missing element yields an empty string, and
            // Convert.ToDateTime throws on that.
            _dateTimeCreated = Convert.ToDateTime(GetXMLInfo("CreateDateTime", node), Constants.DEFAULT_DATETIME_FORMAT);

            int index = 0;
            // Only the index text "1" to "5" selects a button. Any other value selects button 1,
            // including button text as written by ToXMLNode.
            int.TryParse(_defaultButtonText, out index);
            switch (index)
            {
                case 1:
                    _defaultButtonText = _buttonText1;
                    break;
                case 2:
                    _defaultButtonText = _buttonText2;
                    break;
                case 3:
                    _defaultButtonText = _buttonText3;
                    break;
                case 4:
                    _defaultButtonText = _buttonText4;
                    break;
                case 5:
                    _defaultButtonText = _buttonText5;
                    break;
                default:
                    _defaultButtonText = _buttonText1;
                    break;
            }

            _timeOut = 0;
            // A failed parse leaves 0, which means no time-out.
            int.TryParse(GetXMLInfo("TimeOut", node), out _timeOut);

            _mandatoryMessage = true;
            // bool.TryParse sets false on failure. A missing element or any text other than "True"
            // or "False" (ignoring case) therefore yields false, not the value assigned above.
            bool.TryParse(GetXMLInfo("MandatoryMessage", node), out _mandatoryMessage);

            _modalMessage = true;
            bool.TryParse(GetXMLInfo("Modal", node), out _modalMessage);

            _requiresSignature = false;
            bool.TryParse(GetXMLInfo("RequiresSignature", node), out _requiresSignature);
            // The element is parsed only when present. Otherwise auto-resize keeps the field
            // default, false.
            if (node.SelectSingleNode("AllowAutoResize") != null)
            {
                bool.TryParse(GetXMLInfo("AllowAutoResize", node), out _allowAutoResize);
            }

            //-- width and height should only be taken into acount if the
            //   auto-resize feature is turned off by configuration software
            if (!_allowAutoResize)
            {
                // Width and Height are read only while auto-resize is off. A present but
                // non-numeric value becomes 0, not null. When an element is absent, the size stays
                // null.
                if (node.SelectSingleNode("Width") != null)
                {
                    int width = 0;
                    int.TryParse(GetXMLInfo("Width", node), out width);
                    _width = width;
                }
                if (node.SelectSingleNode("Height") != null)
                {
                    int height = 0;
                    int.TryParse(GetXMLInfo("Height", node), out height);
                    _height = height;
                }
            }

            //-- links

            XmlNodeList linkNodes = node.SelectNodes("LinkLabel");
            foreach (XmlNode lnode in linkNodes)
            {
                // Each LinkLabel child becomes one help label in document order. A node without
                // such children gives an empty list, never null.
                _helpLabels.Add(new HelpLabel(lnode));
            }

            // Content loaded from XML always uses the fixed 1 to 5 button results.
            _WindowsMessageBoxButtons = false;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Creates a new instance of the ErrorMessageData class with the formatting parameters as described by
        /// the passed parameters.
        /// </summary>
        /// <param name="xmlFile">The XML File that holds the information on the to-show error message form.</param>
        /// <param name="useChecksum">Whether the checksum over the file is verified before loading the data.</param>
        /// <param name="errorID">The error ID to fetch data for from the XML file, if the errorID is not present the function will return <see langword="null"/>.</param>
        /// <param name="descriptionParams">The description parameters to apply to the description
        /// text using the string.Format() mechanism.</param>
        /// <param name="reasonParams">The reason parameters to apply to the reason
        /// text using the string.Format() mechanism.</param>
        /// <param name="solutionParams">The sollution text to format using the provided parameters.</param>
        /// <returns>If the errorID can not be found inside the specified XML file the instance is null.
        /// If the errorID can not be found the method returns <see langword="null"/>.</returns>
        public static ErrorMessageData GetInstance(string xmlFile, bool useChecksum,
            string errorID, object[] descriptionParams, object[] reasonParams, object[] solutionParams)
        {
            // A null or empty path, a missing file, an empty error ID, a failed checksum and an
            // absent entry all return null. The caller cannot tell these cases apart and treats
            // them all as no override.
            if (xmlFile == null || xmlFile == string.Empty)
            {
                //deliberately return null as the user can list multiple XML files that may or not contain the error ID
                return null;
            }

            if (!File.Exists(xmlFile))
            {
                //deliberately return null as the user can list multiple XML files that may or not exist
                return null;
            }

            if (errorID == null || errorID == string.Empty)
            {
                //deliberately return null as customer button click handling relies on the xml-file
                return null;
            }

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities in the file are not fetched during
            // Load.
            xmlDoc.XmlResolver = null;
            // A file that is not well-formed XML throws here and is not turned into null.
            xmlDoc.Load(xmlFile);
            if (useChecksum)
            {
                // The vendor file is loaded with the checksum check and the customer file without
                // it. A vendor file edited by hand is then ignored, and the customer file can
                // still override it.
                if (!XMLEncryption.CheckXMLSignature(ref xmlDoc))
                {
                    Log.LogMessage(String.Format("Checksum for file '{0}' is invalid. This file has been edited manually and is unvalid", xmlFile), Log.LogLevel.WARNING);
                    //return as xml that has been edited manually should not be used. It can be overriden by Team Edition files.
                    return null;
                }
            }
            XmlNodeList messageItemNodeList = xmlDoc.SelectNodes(string.Format("//MessageItem[@errorID='{0}']", errorID));
            if (messageItemNodeList == null || messageItemNodeList.Count == 0)
            {
                //no error ID in this file, deliberately return null to let user define XML files at will, they may not contain the error id we are currently looking for
                return null;
            }

            if (messageItemNodeList.Count > 1)
            {
                // When the error ID appears more than once, only the first entry in document order
                // is used. The others are only logged.
                Log.LogMessage(string.Format("In file '{0}' there is more than one entry for error '{1}'. The first one will be taken here.", xmlFile, errorID.ToString()), Log.LogLevel.WARNING);
            }
            // The format parameters are passed on, so text from XML is formatted the same way as
            // text passed in code.
            return new ErrorMessageData(messageItemNodeList[0], descriptionParams, reasonParams, solutionParams);
        }

        /// <summary>
        /// Creates a new instance of the ErrorMessageData class with the formatting parameters as described by
        /// the passed parameters.
        /// </summary>
        /// <param name="node">The XmlNode that represents the "message item" that shall be parsed for message box details.</param>
        /// <param name="descriptionParams">The description parameters to apply to the description
        /// text using the string.Format() mechanism.</param>
        /// <param name="reasonParams">The reason parameters to apply to the reason
        /// text using the string.Format() mechanism.</param>
        /// <param name="solutionParams">The sollution text to format using the provided parameters.</param>
        /// <returns>If the node is null a <see langword="null"/> value.</returns>
        public static ErrorMessageData GetInstance(XmlNode node,
            object[] descriptionParams, object[] reasonParams, object[] solutionParams)
        {
            if (node == null)
            {
                //deliberately return null as customer button click handling relies on the xml-file
                return null;
            }

            // A null node returns null instead of throwing.
            return new ErrorMessageData(node, descriptionParams, reasonParams, solutionParams);
        }

        /// <summary>
        /// Creates a new instance of the ErrorMessageData class with the formatting parameters as described by
        /// the passed parameters.
        /// </summary>
        /// <param name="errorID">The error ID as defined in the Design-List Editor, may not be <see langword="null"/> or <see cref="String.Empty"/>, this function will return <see langword="null"/> if the parameter is not set.</param>
        /// <param name="description">The description text to format using the provided parameters, this property is taken as-is.</param>
        /// <param name="descriptionParams">The description parameters to apply to the description
        /// text using the string.Format() mechanism, this property is taken as-is.</param>
        /// <param name="applicationName">The name of the application as defined in the Design-List Editor, this property is taken as-is..</param>
        /// <param name="moduleName">The name of the module (sub-directories in Main_VX_X_X or a submodule)
        /// as defined in the Design-List Editor, this property is taken as-is.</param>
        /// <param name="reason">The reason text to format using the provided parameters, this property is taken as-is.</param>
        /// <param name="reasonParams">The reason parameters to apply to the reason
        /// text using the string.Format() mechanism, this property is taken as-is.</param>
        /// <param name="solution">The sollution text to format using the provided parameters, this property is taken as-is.</param>
        /// <param name="helpID"> the help ID to be passed to the help webpage call <see cref="helpFileLocation"/> if provided at all</param>
        /// <param name="helpFileLocation"> the help webpage to be shown 
        /// when the user requests more information.  This help file should be included into the help directory as an HTML_ persistent frame
        /// item.  It is the easiest and cleanest way to include the help web pages at the moment (05.Nov 2010). The Directory separator is   mandated as "/". </param>
        /// <param name="linkLabel1"> The <see cref="Label"/> to be used for the first HelpLabel Object that will be used in the error message form to show the webpage given in the specified link <see cref="LinkDestination"/> and the <see cref="LinkType"/>.</param>
        /// <param name="linkDestination1"> The <see cref="Destination"/> for the link label given in the <see cref="linkLabel1"/> to show the webpage.</param>
        /// <param name="linktype1"> The Enumeration element that defines the type of the link to generate (Weblink or File link) </param>
        /// <param name="linkLabel2"> The <see cref="Label"/> for the second HelpLabel object that will be used in the error message to show the webpage given in the specified link <see cref="LinkDestination"/> and the <see cref="LinkType"/></param>
        /// <param name="linkDestination2"><paramref name="linkLabel2"/> The <see cref="Destination"/> for the link label given in the <see cref="linkLabel2"/> to show the webpage.</param>
        /// <param name="linktype2"> The Enumeration element that defines the type of the link to generate (Weblink or File link)</param>
        /// <param name="icon">The string identifying the type of icon to use.  If the string is rooted
        /// path than the icon will be loaded from the specified path, if the icon string is not a
        /// rooted path the string will be matched against the <see cref="BuiltInIcons"/> enumeration
        /// to find the correct icon from the embedded icons the assembly contains.</param>
        /// <param name="button1">The text to set for the first button in the error dialog.</param>
        /// <param name="button2">The text to set for the second button in the error dialog.</param>
        /// <param name="button3">The text to set for the third button in the error dialog.</param>
        /// <param name="button4">The text to set for the fourth button in the error dialog.</param>
        /// <param name="button5">The text to set for the fifth button in the error dialog.</param>
        /// <param name="defaultButton">The number for the button that should be focused by
        /// default once the error dialog is shown.</param>
        /// <param name="timeOut">The time in seconds that shall elapse before the message times out.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="mandatoryMessage">Whether the error message is mandatory, the check-box to not show
        /// it again will be hidden.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="modal">Whether the error message shall be shown modal or modeless.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="parentWindow">The wrapped <see cref="WindowHandleContainer"/> handle to the calling window. Use this handle to set the parent window.</param>
        /// <param name="requiresSignature">Whether the user has to type in his/her signature</param>
        /// <returns>If the <paramref name="errorID"/> parameter is not provided the method returns a <see langword="null" /> value. Otherwise the method returns a new instance of an ErrorMessageData object.</returns>
        /// <remarks>
        /// An example for an icon path: "C:\CurrentDir" and the icon(file) is "information.ico".
        /// In this constructor an explicty path has to be mentioned. The path formatting is implementation specific.
        /// The path has to be rooted (eg: C:\\), but must not include the name of the icon(file).
        /// </remarks>
        public static ErrorMessageData GetInstance(string errorID, string description, object[] descriptionParams,
            string applicationName, string moduleName,
            string reason, object[] reasonParams,
            string solution, object[] solutionParams,
            uint helpID, string helpFilePath,
            string linkLabel1, string linkDestination1, LinkType linktype1,
            string linkLabel2, string linkDestination2, LinkType linktype2,
            string icon,
            string button1, string button2, string button3, string button4, string button5, int defaultButton,
            int timeOut, bool mandatoryMessage, bool modal, IntPtr parentWindow, bool requiresSignature)
        {
            // Only this overload rejects an empty error ID. The MessageBoxButtons overload below
            // always builds an instance, and with an empty ID its XML lookups return null.
            if (errorID == null || errorID == string.Empty)
            {
                return null;
            }

            return new ErrorMessageData(errorID, description, descriptionParams, applicationName, moduleName, reason, reasonParams, solution, solutionParams, helpID, helpFilePath, linkLabel1, linkDestination1, linktype1, linkLabel2, linkDestination2, linktype2, icon, button1, button2, button3, button4, button5, defaultButton, timeOut, mandatoryMessage, modal, parentWindow, requiresSignature);
        }

        /// <summary>
        /// Creates a new instance of the ErrorMessageData class with the formatting parameters as described by
        /// the passed parameters.
        /// </summary>
        /// <param name="errorID">The error ID as defined in the Design-List Editor.</param>
        /// <param name="description">The description text to format using the provided parameters, this property is taken as-is.</param>
        /// <param name="descriptionParams">The description parameters to apply to the description
        /// text using the string.Format() mechanism, this property is taken as-is.</param>
        /// <param name="applicationName">The name of the application as defined in the Design-List Editor, this property is taken as-is.</param>
        /// <param name="moduleName">The name of the module (sub-directories in Main_VX_X_X or a submodule)
        /// as defined in the Design-List Editor, this property is taken as-is.</param>
        /// <param name="reason">The reason text to format using the provided parameters, this property is taken as-is.</param>
        /// <param name="reasonParams">The reason parameters to apply to the reason
        /// text using the string.Format() mechanism, this property is taken as-is.</param>
        /// <param name="solution">The solution text to format using the provided parameters, this property is taken as-is.</param>
        /// <param name="helpID"> the help ID to be passed to the help webpage call <see cref="helpFileLocation"/> if provided at all</param>
        /// <param name="helpFileLocation"> the help webpage to be shown 
        /// when the user requests more information.  This help file should be included into the help directory as an HTML_ persistent frame
        /// item.  It is the easiest and cleanest way to include the help web pages at the moment (05.Nov 2010). The Directory separator is   mandated as "/". </param>
        /// <param name="linkLabel1"> The <see cref="Label"/> to be used for the first HelpLabel Object that will be used in the error message form to show the webpage given in the specified link <see cref="LinkDestination"/> and the <see cref="LinkType"/>.</param>
        /// <param name="linkDestination1"> The <see cref="Destination"/> for the link label given in the <see cref="linkLabel1"/> to show the webpage.</param>
        /// <param name="linktype1"> The Enumeration element that defines the type of the link to generate (Weblink or File link) </param>
        /// <param name="linkLabel2"> The <see cref="Label"/> for the second HelpLabel object that will be used in the error message to show the webpage given in the specified link <see cref="LinkDestination"/> and the <see cref="LinkType"/></param>
        /// <param name="linkDestination2"><paramref name="linkLabel2"/> The <see cref="Destination"/> for the link label given in the <see cref="linkLabel2"/> to show the webpage.</param>
        /// <param name="linktype2"> The Enumeration element that defines the type of the link to generate (Weblink or File link)</param>
        /// <param name="icon">The path and name of the icon, used when a customized <paramref name="icon"/> is wished. <paramref name="icon"/> may not be null</param>
        /// <param name="buttons">The collection of buttons the error dialog may contain.</param>
        /// <param name="defaultButton">The number for the button that should be focused by
        /// default once the error dialog is shown.</param>
        /// <param name="timeOut">The time in seconds that shall elapse before the message times out.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="mandatoryMessage">Whether the error message is mandatory, the check-box to not show
        /// it again will be hidden.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="modal">Whether the error message shall be shown modal or modeless.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="parentWindow">The wrapped <see cref="WindowHandleContainer"/> handle to the calling window. Use this handle to set the parent window.</param>
        /// <param name="requiresSignature">Whether the user has to type in his/her signature</param>
        /// <returns>A new instance of an ErrorMessageData object.</returns>
        /// <remarks>
        /// An example for an icon path: "C:\CurrentDir" and the icon(file) is "information.ico".
        /// In this constructor an explicty path has to be mentioned. The path formatting is implementation specific.
        /// The path has to be rooted (eg: C:\\), but must not include the name of the icon(file).
        /// </remarks>
        public static ErrorMessageData GetInstance(string errorID, string description, object[] descriptionParams,
            string applicationName, string moduleName,
            string reason, object[] reasonParams,
            string solution, object[] solutionParams,
            uint helpID, string helpFilePath,
            string linkLabel1, string linkDestination1, LinkType linktype1,
            string linkLabel2, string linkDestination2, LinkType linktype2,
            string icon,
            MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton,
            int timeOut, bool mandatoryMessage, bool modal, IntPtr parentWindow, bool requiresSignature)
        {
            // There is no error ID check here. Null becomes an empty string in ParseData, and no
            // XML override applies.
            return new ErrorMessageData(errorID, description, descriptionParams, applicationName, moduleName, reason, reasonParams, solution, solutionParams, helpID, helpFilePath, linkLabel1, linkDestination1, linktype1, linkLabel2, linkDestination2, linktype2, icon, buttons, defaultButton, timeOut, mandatoryMessage, modal, parentWindow, requiresSignature);
        }

        /// <summary>
        /// Saves width and height of this instance to the customized content XML file. Nothing is saved if the instance
        /// has no errorID, if the customized content has no entry for the errorID or if auto-resize is turned on.
        /// </summary>
        public void SaveWidthAndHeight()
        {
            // Without an error ID, nothing can be matched in the file, so the file is not touched.
            if (String.IsNullOrEmpty(ErrorID)) { return; }

            XmlDocument doc;
            XmlElement rootNode;
            // This creates the custom directory, and an empty document when no file exists, even
            // when the method returns early below.
            OpenXMLFile(out doc, out rootNode);

            XmlNode messageItem = rootNode.SelectSingleNode(string.Format("//MessageItem[@errorID='{0}']", _errorID));

            // Only an existing customer entry is updated. This method never creates a MessageItem,
            // so a size is saved only after SaveCustomizedInformation has written the entry.
            if (messageItem == null) { return; }
            // An auto-resizing dialog computes its own size, so a stored size would be ignored on
            // load anyway.
            if (_allowAutoResize) { return; }

            //-- write width and height on customer specific xml if set
            if (_width != null)
            {
                XmlNode width = messageItem.SelectSingleNode("Width");
                // The element is appended when missing and overwritten when present, so repeated
                // saves never duplicate it.
                if (width == null)
                {
                    width = doc.CreateNode(XmlNodeType.Element, "Width", string.Empty);
                    width.InnerText = _width.Value.ToString();
                    messageItem.AppendChild(width);
                }
                else
                {
                    width.InnerText = _width.Value.ToString();
                }
            }
            if (_height != null)
            {
                XmlNode height = messageItem.SelectSingleNode("Height");
                if (height == null)
                {
                    height = doc.CreateNode(XmlNodeType.Element, "Height", string.Empty);
                    height.InnerText = _height.Value.ToString();
                    messageItem.AppendChild(height);
                }
                else
                {
                    height.InnerText = _height.Value.ToString();
                }
            }

            // The whole document is written back, so other entries in the file are kept.
            SaveCustomizedXMLFile(doc);
        }

        /// <summary>
        /// Saves the customized information of this instance to the customized content XML file.
        /// </summary>
        public void SaveCustomizedInformation()
        {
            XmlDocument doc;
            XmlElement rootNode;
            OpenXMLFile(out doc, out rootNode);

            // With true, ToXMLNode leaves out Description and DescriptionRTF. The customer file
            // then never overrides the description.
            XmlNode customMessageItem = ToXMLNode(doc, true);
            // Only the first matching entry is removed. Further duplicates stay in the file, and
            // GetInstance then warns about them and still reads the first.
            XmlNode nodeToReplace = rootNode.SelectSingleNode(string.Format("//MessageItem[@errorID='{0}']", _errorID));
            if (nodeToReplace != null)
            {
                rootNode.RemoveChild(nodeToReplace);
            }
            // The new entry goes to the end of the root. If a duplicate remains earlier in the
            // file, GetInstance reads that one instead.
            rootNode.AppendChild(customMessageItem);

            SaveCustomizedXMLFile(doc);
        }

        /// <summary>
        /// Writes the whole information as given in this instance to a specified <paramref name="doc"/> document
        /// and populates a <see cref="XmlNode"/> instance.
        /// </summary>
        /// <param name="doc">The document to append the children and MessageItem nodes to.</param>
        /// <param name="customerInformation">Indicates that customized strings shall be writte to and the description may not.</param>
        /// <returns>A node containing this complete instance.</returns>
        public XmlNode ToXMLNode(XmlDocument doc, bool customerInformation)
        {
            //Creating an MessageItemNode
            XmlNode MessageItemNode = doc.CreateNode(XmlNodeType.Element, "MessageItem", string.Empty);

            //ErrorID
            XmlAttribute errorID = doc.CreateAttribute("errorID");
            errorID.Value = _errorID;
            MessageItemNode.Attributes.Append(errorID);

            // Description is written only for a full export. Customer files carry reason, solution
            // and the other fields.
            if (!customerInformation)
            {
                //Description of Error
                XmlNode Description = doc.CreateNode(XmlNodeType.Element, "Description", string.Empty);
                Description.InnerText = _description;
                MessageItemNode.AppendChild(Description);
                //DescriptionRTF of Error
                string description = Compressor.Compress(_descriptionRTF);
                XmlNode DescriptionRTF = doc.CreateNode(XmlNodeType.Element, "DescriptionRTF", string.Empty);
                DescriptionRTF.InnerText = description;
                MessageItemNode.AppendChild(DescriptionRTF);
            }
            //--
            //Reason of the Error
            XmlNode Reason = doc.CreateNode(XmlNodeType.Element, "Reason", string.Empty);
            Reason.InnerText = _reason;
            MessageItemNode.AppendChild(Reason);
            //-- reason rtf
            string reason = Compressor.Compress(_reasonRTF);
            XmlNode ReasonRTF = doc.CreateNode(XmlNodeType.Element, "ReasonRTF", string.Empty);
            ReasonRTF.InnerText = reason;
            MessageItemNode.AppendChild(ReasonRTF);
            //-- 
            //Solution of the Error
            XmlNode Solution = doc.CreateNode(XmlNodeType.Element, "Solution", string.Empty);
            Solution.InnerText = _solution;
            MessageItemNode.AppendChild(Solution);
            //-- solution rtf
            string solution = Compressor.Compress(_solutionRTF);
            XmlNode SolutionRTF = doc.CreateNode(XmlNodeType.Element, "SolutionRTF", string.Empty);
            SolutionRTF.InnerText = solution;
            MessageItemNode.AppendChild(SolutionRTF);

            //Copy of selected object(Name of Application)
            XmlNode Application = doc.CreateNode(XmlNodeType.Element, "Application", string.Empty);
            Application.InnerText = _applicationName;
            MessageItemNode.AppendChild(Application);
            //Copy of selected object(Name of Module)

            XmlNode Module = doc.CreateNode(XmlNodeType.Element, "Module", string.Empty);
            Module.InnerText = _moduleName;
            MessageItemNode.AppendChild(Module);

            //Creating the HelpID node
            XmlNode helpID = doc.CreateNode(XmlNodeType.Element, "HelpID", string.Empty);
            helpID.InnerText = _helpID.ToString();
            MessageItemNode.AppendChild(helpID);

            // Creating the Icon
            XmlNode iconVariant = doc.CreateNode(XmlNodeType.Element, "icon", string.Empty);
            iconVariant.InnerText = _iconPathOrItem;
            MessageItemNode.AppendChild(iconVariant);

            // Adding the Buttons
            XmlNode button1 = doc.CreateNode(XmlNodeType.Element, "button1", string.Empty);
            button1.InnerText = _buttonText1;
            MessageItemNode.AppendChild(button1);

            XmlNode button2 = doc.CreateNode(XmlNodeType.Element, "button2", string.Empty);
            button2.InnerText = _buttonText2;
            MessageItemNode.AppendChild(button2);

            XmlNode button3 = doc.CreateNode(XmlNodeType.Element, "button3", string.Empty);
            button3.InnerText = _buttonText3;
            MessageItemNode.AppendChild(button3);

            XmlNode button4 = doc.CreateNode(XmlNodeType.Element, "button4", string.Empty);
            button4.InnerText = _buttonText4;
            MessageItemNode.AppendChild(button4);

            XmlNode button5 = doc.CreateNode(XmlNodeType.Element, "button5", string.Empty);
            button5.InnerText = _buttonText5;
            MessageItemNode.AppendChild(button5);

            //Which Button is currently the default
            XmlNode defaultButton = doc.CreateNode(XmlNodeType.Element, "defaultButton", string.Empty);
            // This writes the button text, not its index. On reload, anything other than "1" to
            // "5" selects button 1.
            defaultButton.InnerText = _defaultButtonText;
            MessageItemNode.AppendChild(defaultButton);

            // Timeout
            XmlNode messageTimeOut = doc.CreateNode(XmlNodeType.Element, "TimeOut", string.Empty);
            messageTimeOut.InnerText = _timeOut.ToString();
            MessageItemNode.AppendChild(messageTimeOut);

            // Not allowing to mask message?
            XmlNode mandatoryMessage = doc.CreateNode(XmlNodeType.Element, "MandatoryMessage", string.Empty);
            mandatoryMessage.InnerText = _mandatoryMessage.ToString();
            MessageItemNode.AppendChild(mandatoryMessage);

            // Should the message be modal
            XmlNode modalMessage = doc.CreateNode(XmlNodeType.Element, "Modal", string.Empty);
            modalMessage.InnerText = _modalMessage.ToString();
            MessageItemNode.AppendChild(modalMessage);

            // Does the user need to type in his/her signature
            XmlNode signatureNode = doc.CreateNode(XmlNodeType.Element, "RequiresSignature", string.Empty);
            signatureNode.InnerText = _requiresSignature.ToString();
            MessageItemNode.AppendChild(signatureNode);

            // The DateTime at which this error message was parsed
            XmlNode createDateTime = doc.CreateNode(XmlNodeType.Element, "CreateDateTime", string.Empty);
            // This stamps the time of writing, not CreateDateTime, so every save updates the
            // stored date.
            createDateTime.InnerText = System.DateTime.Now.ToString(Constants.DEFAULT_DATETIME_FORMAT);
            MessageItemNode.AppendChild(createDateTime);

            //The width of the message
            //-- only write if auto-resize is false
            if (_width != null && !_allowAutoResize)
            {
                // Width and Height are written only when auto-resize is off. This matches the
                // loader, which reads them only in that case.
                XmlNode messageWidth = doc.CreateNode(XmlNodeType.Element, "Width", string.Empty);
                messageWidth.InnerText = _width.Value.ToString();
                MessageItemNode.AppendChild(messageWidth);
            }

            //The height of the message
            //-- only write if auto-resize is false
            if (_height != null && !_allowAutoResize)
            {
                XmlNode messageHeight = doc.CreateNode(XmlNodeType.Element, "Height", string.Empty);
                messageHeight.InnerText = _height.Value.ToString();
                MessageItemNode.AppendChild(messageHeight);
            }
            // AllowAutoResize is always written, so a reload never falls back to the field
            // default.
            XmlNode allowAutoResize = doc.CreateNode(XmlNodeType.Element, "AllowAutoResize", string.Empty);
            allowAutoResize.InnerText = _allowAutoResize.ToString();
            MessageItemNode.AppendChild(allowAutoResize);
            //Links to Document
            foreach (HelpLabel label in _helpLabels)
            {
                // HelpLabel.ToXMLNode returns null only for a null document, and doc is already
                // used above.
                MessageItemNode.AppendChild(label.ToXMLNode(doc));
            }

            return MessageItemNode;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            StringBuilder messageElement = new StringBuilder();

            //ERROR SECTION ON THE MESSAGE
            messageElement.Append(String.Format("Error message for Error ID: {0}{1}{1}", ErrorIDOrNoneText, Environment.NewLine));
            messageElement.Append(String.Format("Application:\t{0}, Module: {1}{2}", Application, Module, Environment.NewLine));
            messageElement.Append(String.Format("Description:\t{0}{1}", Description, Environment.NewLine));
            messageElement.Append(String.Format("Reason:\t{0}{1}", Reason, Environment.NewLine));
            messageElement.Append(String.Format("Solution:\t{0}{1}", Solution, Environment.NewLine));
            messageElement.Append(String.Format("Error occured:\t{0}{1}", CreateDateTime.ToString(), Environment.NewLine));

            string link = string.Empty;
            // Labels of type NOLINK return an empty string and are left out of the text.
            foreach (HelpLabel l in HelpLabels)
            {
                link = l.ToString();
                if (link != string.Empty)
                {
                    messageElement.Append(String.Format("Link information: {0}{1}", link, Environment.NewLine));
                }
            }
            return messageElement.ToString();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // MemberwiseClone is shallow. The clone shares the help label list, the icon image and
            // the parameter arrays with this instance. Assigning a new value through a setter
            // leaves the clone untouched, but changing a shared list in place is visible in both.
            ErrorMessageData clone = ((ErrorMessageData)MemberwiseClone());
            return clone;
        }


        #endregion

        #region private methods

        /// <summary>
        /// Method to load additional information on the toshow error dialog on the SetupServer. The method
        /// identifies a set of properties that are marked as mergeable and will over-rides its local property
        /// valus.
        /// </summary>
        private void MergeWithXMLData()
        {
            //-- clone the data this instance holds so we can access it at a later time
            //   (if we do not clone the references would suffice, but we have to override
            //   some of the properties that we passed to this constructor like the icon etc.
            //   and thus we would also ovverride the property values this instance was initialized
            //   with)
            _errorMessageDataoriginal = (ErrorMessageData)Clone();

            //-- treat the data coming from the SetupServer indivually (may be deleted when Customer content is present to enable client specific content)
            ErrorMessageData instanceFromGarlario = GetInstance(System.IO.Path.Combine(XMLFilePathHandler.GarlarioXMLPath, "Garlario.ErrorHandling.Content.xml"), true, ErrorID, _descriptionParams, _reasonParams, _solutionParams);

            //-- hold a copy of the "Garlario content"
            _errorMessageDataGarlarioOverriden = instanceFromGarlario;

            //-- see if the user filled in some additional information on the error message
            ErrorMessageData instanceFromCT = GetInstance(System.IO.Path.Combine(XMLFilePathHandler.CustomXMLPath, "Garlario.ErrorHandling.CustomContent.xml"), false, ErrorID, _descriptionParams, _reasonParams, _solutionParams);

            //-- hold the complete customer information that we eventually display
            _errorMessageDataCustomerOverridden = instanceFromCT;

            // The vendor data is merged first and the customer data second. For each mergeable
            // field, a non-empty customer value wins over the vendor value, and that wins over the
            // constructor value.
            if (instanceFromGarlario != null)
            {
                Merge(instanceFromGarlario);
            }
            if (instanceFromCT != null)
            {
                // This runs after the original data was cloned, so ErrorMessageDataOriginalData
                // keeps the values from before any override.
                Merge(instanceFromCT);
            }
        }

        /// <summary>
        /// Method to merge this instance with another instance, presumably a new generated version of an 'ErrorMessageData'
        /// object that was parsed from an external location.
        /// </summary>
        /// <param name="dataToMergeWith"> the instance that should be used to merge with this instance. The object
        /// will use the properties marked with <see cref="MergeField"/> to find the source that shall be merged. </param>
        private void Merge(ErrorMessageData dataToMergeWith)
        {
            // The class is sealed, so both arrays come from the same runtime type, and index i
            // names the same property in each. Pairing by index depends on that.
            PropertyInfo[] properties = this.GetType().GetProperties();
            PropertyInfo[] mergeProperties = dataToMergeWith.GetType().GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                // Every public property is read here, including computed ones. Reading
                // IsCustomDataPresent opens and parses the customized content file again on each
                // merge.
                object value = mergeProperties[i].GetValue(dataToMergeWith, null);
                // A null value or a property without a setter never overwrites anything. An
                // override file can replace a field but cannot clear it.
                if (value != null && properties[i].CanWrite)
                {
                    //-- skip empty strings
                    if (!(value is string) || (value is string && !((string)value).Equals(String.Empty)))
                    {
                        // Only properties marked MergeField(true) are copied. Error ID, buttons,
                        // button results, time-out and parent window always keep this instance's
                        // values.
                        Attribute mergeAttribute = Attribute.GetCustomAttribute(properties[i], typeof(MergeField), true);
                        if (mergeAttribute != null)
                        {
                            // Booleans and uints are never null, so their parsed values are always
                            // copied. A missing Modal, MandatoryMessage or RequiresSignature
                            // element parses as false and is merged as false.
                            if (((MergeField)mergeAttribute).Merge)
                            {
                                properties[i].SetValue(this, value, null);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Method to parse the data into the local variables with respect to the checks that need to be applied on the local data.
        /// </summary>
        /// <param name="errorID">The error ID as defined in the Design-List Editor.</param>
        /// <param name="description">The description text to format using the provided parameters.</param>
        /// <param name="descriptionParams">The description parameters to apply to the description
        /// text using the string.Format() mechanism.</param>
        /// <param name="applicationName">The name of the application as defined in the Design-List Editor.</param>
        /// <param name="moduleName">The name of the module (sub-directories in Main_VX_X_X or a submodule)
        /// as defined in the Design-List Editor.</param>
        /// <param name="reason">The reason text to format using the provided parameters.</param>
        /// <param name="reasonParams">The reason parameters to apply to the reason
        /// text using the string.Format() mechanism.</param>
        /// <param name="solution">The sollution text to format using the provided parameters.</param>
        /// <param name="helpID"> the help ID to be passed to the help webpage call <see cref="helpFileLocation"/> if provided at all</param>
        /// <param name="helpFileLocation"> the help webpage to be shown 
        /// when the user requests more information.  This help file should be included into the help directory as an HTML_ persistent frame
        /// item.  It is the easiest and cleanest way to include the help web pages at the moment (05.Nov 2010). The Directory separator is   mandated as "/". </param>
        /// <param name="linkLabel1"> The <see cref="Label"/> to be used for the first HelpLabel Object that will be used in the error message form to show the webpage given in the specified link <see cref="LinkDestination"/> and the <see cref="LinkType"/>. Also see: <see cref="HelpLabel"/></param>
        /// <param name="linkDestination1"> The <see cref="Destination"/> for the link label given in the <see cref="linkLabel1"/> to show the webpage.</param>
        /// <param name="linktype1"> The Enumeration element that defines the type of the link to generate (Weblink or File link) </param>
        /// <param name="linkLabel2"> The <see cref="Label"/> for the second HelpLabel object that will be used in the error message to show the webpage given in the specified link <see cref="LinkDestination"/> and the <see cref="LinkType"/></param>
        /// <param name="linkDestination2"><paramref name="linkLabel2"/> The <see cref="Destination"/> for the link label given in the <see cref="linkLabel2"/> to show the webpage.</param>
        /// <param name="linktype2"> The Enumeration element that defines the type of the link to generate (Weblink or File link)</param>
        /// <param name="icon">The string identifying the type of icon to use.  If the string is rooted
        /// path than the icon will be loaded from the specified path, if the icon string is not a
        /// rooted path the string will be matched against the <see cref="BuiltInIcons"/> enumeration
        /// to find the correct icon from the embedded icons the assembly contains.</param>
        /// <param name="timeOut">The time in seconds that shall elapse before the message times out.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="mandatoryMessage">Whether the error message is mandatory, the check-box to not show
        /// it again will be hidden.
        /// 
        /// This information is retrieved from the "Instrument -> Error" section
        /// of the Design List Editor.
        /// </param>
        /// <param name="modal">Whether the error message shall be shown modal or modeless.</param>
        /// <param name="parentWindow">The Windows window handle of the form that calls this method. Use this handle to set the parent window of the winForms message box in the <see cref="ErrorWindow"/> object.</param>
        /// <param name="requiresSignature">Whether the user has to type in his/her signature</param>
        private void ParseData(string errorID, string description, object[] descriptionParams,
            string applicationName, string moduleName,
            string reason, object[] reasonParams,
            string solution, object[] solutionParams,
            uint helpID, string helpFileLocation,
            string linkLabel1, string linkDestination1, LinkType linktype1,
            string linkLabel2, string linkDestination2, LinkType linktype2,
            string icon, int timeOut, bool mandatoryMessage, bool modal, IntPtr parentWindow, bool requiresSignature)
        {
            _errorID = SetStringToAvoidNull(errorID);
            _applicationName = SetStringToAvoidNull(applicationName);
            _moduleName = SetStringToAvoidNull(moduleName);
            _reasonParams = reasonParams;
            _descriptionParams = descriptionParams;
            _solutionParams = solutionParams;
            _description = SetStringToAvoidNull(description);
            // The parameters are applied without checks. A text with unescaped braces, or with a
            // placeholder index beyond the array, makes String.Format throw and the constructor
            // fail.
            if (descriptionParams != null) { _description = String.Format(_description, descriptionParams); }
            _reason = SetStringToAvoidNull(reason);
            if (reasonParams != null) { _reason = String.Format(_reason, reasonParams); }
            _solution = SetStringToAvoidNull(solution);
            if (solutionParams != null) { _solution = String.Format(_solution, solutionParams); }
            _helpID = helpID;
            _helpFileLocation = helpFileLocation;
            _helpLabels = new List<HelpLabel>();
            // Both help labels are always added, even when their label and destination are null.
            // ToString leaves out only those of type NOLINK.
            _helpLabels.Add(new HelpLabel(linkLabel1, linkDestination1, linktype1));
            _helpLabels.Add(new HelpLabel(linkLabel2, linkDestination2, linktype2));
            // An empty icon string selects the built-in error icon. An unknown built-in name
            // throws out of the constructor.
            ExtractIcon(icon);
            _timeOut = timeOut;
            _mandatoryMessage = mandatoryMessage;
            _modalMessage = modal;
            // The handle is wrapped even when it is IntPtr.Zero.
            _parentWindowHandleContainer = new WindowHandleContainer(parentWindow);
            _requiresSignature = requiresSignature;
        }

        /// <summary>
        /// Finds a specified node in the passed XML document and will return the
        /// inner text of that node.  If the nodes is not found or the xml document
        /// is not set correctly the string will be empty.
        /// </summary>
        /// <param name="nodeName">The name of the node to look for in the xml document, not
        /// null.</param>
        /// <param name="nodeToLookIn">The XML node that should be parsed for the given node
        /// name, not null.</param>
        /// <returns>Returns string.Empty or the InnerText of the node if found.</returns>
        private string GetXMLInfo(string nodeName, XmlNode nodeToLookIn)
        {
            // The name is used as a relative XPath, so only direct child elements of the node
            // match. The first match wins.
            XmlNode node = nodeToLookIn.SelectSingleNode(nodeName);
            if (node == null) { return string.Empty; }
            return node.InnerText;
        }

        /// <summary>
        /// Will extract the icon from either a string path or from a Built-In Icon enumeration
        /// value.  If a built-in icon is defined the icon will be taken from the embedded resources
        /// of the assembly Garlario.ErrorHandling.DLL.
        /// </summary>
        /// <param name="iconPathOrEnum">The string to check against the enumeration
        /// or to use as a path to load the icon from.</param>
        private void ExtractIcon(string iconPathOrEnum)
        {
            if (iconPathOrEnum == null || iconPathOrEnum == string.Empty)
            {
                // Null or empty selects the built-in error icon. The name written back to XML is
                // then that enum name, not empty.
                iconPathOrEnum = BuiltInIcons.ERROR.ToString();
            }
            _iconPathOrItem = iconPathOrEnum;
            // A name that is not a rooted path must match a BuiltInIcons member exactly, because
            // Enum.Parse here is case-sensitive. A relative file path therefore fails to parse.
            if (!Path.IsPathRooted(iconPathOrEnum))
            {
                //load from resources
                try
                {
                    BuiltInIcons iconToGet = (BuiltInIcons)Enum.Parse(typeof(BuiltInIcons), iconPathOrEnum);
                    // The resource name uses the lower-cased enum name, so an embedded resource
                    // must be named in lower case.
                    string iconNameInResxFile = string.Format("Garlario.ErrorHandling.Images.{0}.png", iconToGet.ToString().ToLower());
                    Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(iconNameInResxFile);
                    _icon = Image.FromStream(iconStream);
                }
                catch (Exception ex)
                {
                    Log.LogMessage(String.Format("Error loading the passed builtin-icon '{0}'. Detail error message is: '{1}'", iconPathOrEnum, ex.Message), Log.LogLevel.ERROR);
                    // A failure to load a built-in icon is logged and rethrown, so the whole
                    // construction fails.
                    throw ex;
                }
            }
            else
            {
                //load from file
                try
                {
                    // A rooted file that cannot be loaded is only logged. The icon keeps its
                    // previous value, which is null on a new instance.
                    _icon = Image.FromFile(iconPathOrEnum);
                }
                catch (Exception ex)
                {
                    Log.LogMessage(String.Format("Error loading the icon '{0}' from file. Detail error message is: '{1}'", iconPathOrEnum, ex.Message), Log.LogLevel.ERROR);
                }
            }
        }

        /// <summary>
        /// Sets a string to an empty string if it is null
        /// </summary>
        /// <param name="stringToReturn">The string to check against
        /// the null value.</param>
        /// <returns>string.Empty if the passed string is null</returns>
        private string SetStringToAvoidNull(string stringToReturn)
        {
            if (stringToReturn == null)
            {
                return string.Empty;
            }
            else
            {
                return stringToReturn;
            }
        }

        /// <summary>
        /// Formats a string with the given <paramref name="parameters"/> if it contains the "{0}" formatter. If <paramref name="parameters"/> is null
        /// or empty, or the formatter is missing, the method returns <paramref name="stringToFormat"/> unchanged.
        /// </summary>
        /// <param name="stringToFormat">The string that will be formatted with the <paramref name="parameters"/>.</param>
        /// <param name="parameters"> the parameters that will replace the characters in the string.</param>
        /// <returns>The formatted string, or <paramref name="stringToFormat"/> unchanged.</returns>
        private string FormatStringIfPossible(string stringToFormat, object[] parameters)
        {
            if (parameters == null || parameters.Length == 0) { return stringToFormat; }

            for (int index = 0; index < parameters.Length; index++)
            {
                if (!stringToFormat.Contains(string.Format("{{0}}", index.ToString())))
                {
                    return stringToFormat;
                }
            }

            return string.Format(stringToFormat, parameters);
        }

        /// <summary>
        /// Opens the customized content XML file in the custom XML path, creating the directory if it does not exist.
        /// If the file does not exist or has no root node, a new "MessageItems" root node is created.
        /// </summary>
        /// <param name="doc"> the doc that will be loaded with the file information or initialized by a created new file or left as is.</param>
        /// <param name="rootNode"> the root node to pass to the callee, this is also populated with information if a file exists.</param>
        private void OpenXMLFile(out XmlDocument doc, out XmlElement rootNode)
        {
            string customXmlFilePath = System.IO.Path.Combine(XMLFilePathHandler.CustomXMLPath, "Garlario.ErrorHandling.CustomContent.xml");
            doc = new XmlDocument();
            doc.XmlResolver = null;
            //-- create directory of it does not exist
            if (!Directory.Exists(XMLFilePathHandler.CustomXMLPath))
            {
                // CreateDirectory creates every missing parent directory.
                Directory.CreateDirectory(XMLFilePathHandler.CustomXMLPath);
            }

            //-- load file if it exists
            if (File.Exists(customXmlFilePath))
            {
                // A file that is not well-formed throws to the caller. Such a file is not replaced
                // by an empty one.
                doc.Load(customXmlFilePath);
            }
            rootNode = doc.DocumentElement;
            //-- if root node is null create one
            if (rootNode == null)
            {
                // A missing file or an empty document gets a MessageItems root. The GetInstance
                // lookups search with "//" and so work under any root.
                rootNode = doc.CreateElement("MessageItems");
                doc.AppendChild(rootNode);
            }
        }

        /// <summary>
        /// Method to save the XML document to the customized content XML file in the custom XML path.
        /// </summary>
        /// <param name="doc">The XmlDocument object that shall be written.</param>
        private void SaveCustomizedXMLFile(XmlDocument doc)
        {
            // Creating the writer happens outside the try block. A failure to open the file goes
            // to the caller, while failures during the write are only logged.
            XmlWriter w = XmlWriter.Create(System.IO.Path.Combine(XMLFilePathHandler.CustomXMLPath, "Garlario.ErrorHandling.CustomContent.xml"));
            try
            {
                doc.Save(w);
                w.Flush();
            }
            catch (Exception ex)
            {
                Log.LogMessage(String.Format("Could not write the customized file information to the XML file '{0}'. Detail error thrown by the system: '{1}'", System.IO.Path.Combine(XMLFilePathHandler.CustomXMLPath, "Garlario.ErrorHandling.CustomContent.xml"), ex.Message), Log.LogLevel.ERROR);
            }
            finally
            {
                // Closing in finally releases the file even when Save fails, so a later save can
                // open it again.
                w.Close();
                w = null;
            }
        }
        #endregion

        /// <summary>
        /// A structure for linking external files or weblinks to the error message forms.
        /// </summary>
        [ComVisible(false)]
        public class HelpLabel
        {
            /// <summary>
            /// Gets or sets the label that will be displayed on the error message form.
            /// </summary>
            public string Label;

            /// <summary>
            /// Gets or sets the destination for the weblink <see cref="Uri"/> or the destination file path.
            /// </summary>
            public string Destination;

            /// <summary>
            /// Gets or sets the type of the link for the Destination XML node.
            /// </summary>
            public LinkType LinkType;

            /// <summary>
            /// Initializes a new instance of the <see cref="HelpLabel"/> structure with label, destination and type.
            /// </summary>
            /// <param name="label"> The <see cref="Label"/> to be linked to the <paramref name="destination"/> of the specified <paramref name="linkType"/>. </param>
            /// <param name="destination"> The <see cref="Destination"/> of the <see cref="Uri"/> of a file path or exe path, etc. </param>
            /// <param name="linkType"> The <see cref="LinkType"/> of the <paramref name="destination"/> enumeration element. </param>
            public HelpLabel(string label, string destination, LinkType linkType)
            {
                this.Label = label;
                this.Destination = destination;
                this.LinkType = linkType;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="HelpLabel"/> structure with the information given in the XmlNode pointer.
            /// </summary>
            /// <param name="node"> The XmlNode that holds the element with Label, LinkType and Destination (overasll encapsulation node element is 'LinkLabel').</param>
            public HelpLabel(XmlNode node)
            {
                // NOLINK is the default. A missing or unparsable LinkType leaves the label out of
                // ToString output.
                this.LinkType = ErrorHandling.LinkType.NOLINK;
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // Child names are compared without regard to case, unlike the XPath lookups in
                    // the outer class.
                    if (childNode.Name.ToUpper() == "LinkLabel".ToUpper())
                    {
                        this.Label = childNode.InnerText;
                    }
                    else if (childNode.Name.ToUpper() == "LinkLabelDestination".ToUpper())
                    {
                        this.Destination = childNode.InnerText;
                    }
                    else if (childNode.Name.ToUpper() == "LinkType".ToUpper())
                    {
                        try
                        {
                            // Enum.Parse is case-sensitive here, even though the element name is
                            // not. An unknown value is logged, and the type stays NOLINK.
                            this.LinkType = (LinkType)Enum.Parse(typeof(LinkType), childNode.InnerText);
                        }
                        catch (Exception ex)
                        {
                            Log.LogMessage(String.Format("Invalid type for the custom link labels on the error message  form specified. The type '{0}' is unknown. Detail message: '{1}'", childNode.InnerText, ex.Message), Log.LogLevel.ERROR);
                        }
                    }
                }
            }

            /// <summary>
            /// Defines the structure of an <see cref="XmlNode"/> that can hold the information of this instance in a structural manner as the summary above the declaration states 
            /// in the constructor for a node pointer.
            /// </summary>
            /// <param name="document"> The document to create the element in and to append it to, this argument can not be null. </param>
            /// <returns> If all arguments are correct, an instantiated xml node containing the information of an help link name/assigned link (destination)/link type. If <paramref name="document"/> 
            /// is null, the method will return null.</returns>
            public XmlNode ToXMLNode(XmlDocument document)
            {
                if (document == null)
                {
                    return null;
                }

                XmlNode linkNode = document.CreateNode(XmlNodeType.Element, "LinkLabel", string.Empty);

                // The inner element has the same name as its parent. The reading constructor looks
                // only at direct children, so the two do not collide.
                XmlNode labelNode = document.CreateNode(XmlNodeType.Element, "LinkLabel", string.Empty);
                labelNode.InnerText = this.Label;
                linkNode.AppendChild(labelNode);

                XmlNode destinationNode = document.CreateNode(XmlNodeType.Element, "LinkLabelDestination", string.Empty);
                destinationNode.InnerText = this.Destination;
                linkNode.AppendChild(destinationNode);

                XmlNode linkTypeNode = document.CreateNode(XmlNodeType.Element, "LinkType", string.Empty);
                linkTypeNode.InnerText = this.LinkType.ToString();
                linkNode.AppendChild(linkTypeNode);

                return linkNode;
            }

            /// <summary>
            /// Returns a string that represents the current object.
            /// </summary>
            /// <returns>
            /// A string that represents the current object.
            /// </returns>
            public override string ToString()
            {
                // NOLINK labels give an empty string, and the outer ToString uses that to skip
                // them.
                if (this.LinkType == LinkType.NOLINK)
                {
                    return string.Empty;
                }
                return string.Format("{0}: '{1}'", this.Label, this.Destination);
            }
        }
    }
}

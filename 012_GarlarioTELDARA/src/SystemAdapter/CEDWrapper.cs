/*
 * Shows error, warning and info dialogs through ErrorMessageHandler, using an application name,
 * module name, parent window and culture held in static fields. InitCEDWrapper stores these
 * values, and every Show overload funnels into ShowCED. If no application name has been stored
 * yet, ShowCED fills in defaults first. It then passes one fixed set of dialog options to
 * ErrorMessageHandler.ShowError and logs the returned dialog result.
 */
using System;
using System.Globalization;
using System.Threading;
using Garlario.ErrorHandling;
using Garlario.LoggerWrapper;

namespace Garlario.TELDARA.SystemAdapter
{
    internal class CEDWrapper
    {
        #region Attribute
        private static string _applicationName;  //Application name that shows up in the CED dialog
        private static string _moduleName;       //Module name that shows up in the CED dialog
        /// <summary>
        /// Stays IntPtr.Zero when the defaults in ShowCED are used instead of an explicit
        /// InitCEDWrapper call.
        /// </summary>
        private static IntPtr _parent;                //Parent window 
        private static CultureInfo _currentCulture;
        #endregion

        #region Construction
        /// <summary>
        /// Overwrites all four static fields, so a later call changes the values used by every
        /// following dialog; no lock guards these shared fields.
        /// </summary>
        public static void InitCEDWrapper(IntPtr parent, string applicationName, string moduleName, CultureInfo currentCulture )
        {
            _applicationName = applicationName;
            _moduleName = moduleName;
            _parent = parent;
            _currentCulture = currentCulture;
        }
        #endregion



        #region Methods
        //----------------------------------------------------------------------------------
        public static void ShowError(string errorID, string descriptionText)
        {
            // The two-argument overloads pass empty strings, not null, for the reason and solution
            // texts.
            ShowCED(BuiltInIcons.ERROR, errorID, descriptionText, string.Empty, string.Empty);
        }
        //----------------------------------------------------------------------------------
        public static void ShowError(string errorID, string descriptionText, string reasonText, string solutionText)
        {
            ShowCED(BuiltInIcons.ERROR, errorID, descriptionText, reasonText, solutionText);
        }
        //----------------------------------------------------------------------------------
        public static void ShowWarning(string errorID, string descriptionText)
        {
            ShowCED(BuiltInIcons.WARNING, errorID, descriptionText, string.Empty, string.Empty);
        }
        //----------------------------------------------------------------------------------
        public static void ShowWarning(string errorID, string descriptionText, string reasonText, string solutionText)
        {
            ShowCED(BuiltInIcons.WARNING, errorID, descriptionText, reasonText, solutionText);
        }
        //----------------------------------------------------------------------------------
        public static void ShowInfo(string errorID, string descriptionText)
        {
            ShowCED(BuiltInIcons.INFO, errorID, descriptionText, string.Empty, string.Empty);
        }
        public static void ShowInfo(string errorID, string descriptionText, string reasonText, string solutionText)
        {
            ShowCED(BuiltInIcons.INFO, errorID, descriptionText, reasonText, solutionText);
        }

        /// <summary>
        /// The icon chooses the dialog type, and the remaining arguments are forwarded unchanged
        /// together with the stored application, module and parent values.
        /// </summary>
        public static void ShowCED(BuiltInIcons icon, string errorID, string descriptionText, string reasonText, string solutionText)
        {
            // The check looks only at the application name: if InitCEDWrapper was called with a
            // null name, every call here replaces all four fields with these defaults, including
            // any parent window passed before.
            if (_applicationName == null)
                InitCEDWrapper(IntPtr.Zero, "TELDARA", "EVOware Driver", Thread.CurrentThread.CurrentUICulture);
            ErrorMessageHandler cedLink = new ErrorMessageHandler();
            // Both link options are set to NOLINK.
            LinkType servDesk = LinkType.NOLINK;
            LinkType errManager = LinkType.NOLINK;
            CultureInfo culture = _currentCulture;
            // Parsing the name "OK" yields the single OK button, with Button1 as the default
            // button.
            MessageBoxButtons boxButtons = (MessageBoxButtons)Enum.Parse(typeof(MessageBoxButtons), "OK");
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1;
            DialogResult result = new DialogResult();
            // The icon goes over as its enum name, so BuiltInIcons.WARNING is passed as "WARNING";
            // the handler's return value is cast to DialogResult.
            result = (DialogResult)cedLink.ShowError(errorID, // error message id
                                       descriptionText, // error description
                                       null, //error description parameters
                                       _applicationName, //Application name
                                       _moduleName, //Module name
                                       reasonText, //reason text
                                       null, //reason parameters
                                       solutionText, //solution Text
                                       null, // solution parameter
                                       0, //time stamp now
                                       string.Empty, // orderid
                                       string.Empty, // workid
                                       servDesk, // enable link
                                       string.Empty, // location.
                                       string.Empty, // my location
                                       errManager,  // error manager
                                       Enum.GetName(typeof(BuiltInIcons), icon), // icon
                                       boxButtons, // OK
                                       defaultButton, // default
                                       0, //kill application
                                       true, // media
                                       true, //support
                                       _parent,// parent id
                                       false);//local

            // The log text comes from the DialogResult name, for example "CED closed. Result was
            // 'OK'."
            Log.LogInfo(string.Format("CED closed. Result was '{0}'.", result.ToString()));
        }
        //----------------------------------------------------------------------------------
        #endregion
    }
}

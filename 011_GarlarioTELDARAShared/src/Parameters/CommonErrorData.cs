/*
 * Carries one dialog exchange: either a challenge (error, warning or info) with a description,
 * button captions and one signature flag per button, or a response holding the selected button,
 * the sending application and the user name. SyncId is required for both kinds. The challenge
 * constructors all chain down to the four-argument form, which checks description, syncId and
 * buttons, copies the captions and creates one false signature flag per button. The longer
 * overloads then add and check the default button, error id, application and module. DefaultButton
 * and IsSignatureRequired count buttons from 1, but SetSignatureRequiredForButtonIndex counts from
 * 0.
 */
using System;
using System.Collections.Generic;
using Garlario.UserManagement;

namespace Garlario.TELDARA.Shared.Parameters
{
	[Serializable]
	public class CommonErrorData
	{
		#region enums
		public enum DialogType 
		{
			ErrorChallenge			= 0,
			WarningChallenge		= 1,
			InfoChallenge			= 2,
			ResponseToChallenge		= 3
		}
		#endregion enums


		#region Attributes
		/// <summary>
		/// Stays ResponseToChallenge unless a challenge constructor or the Type setter changes it.
		/// </summary>
		private DialogType			_type = DialogType.ResponseToChallenge;

		private string				_errorId = string.Empty;
		private string 				_syncId = string.Empty;
		private string				_application = string.Empty;
		private string				_module = string.Empty;
		private string				_description = string.Empty;

		/// <summary>
		/// Kept parallel to _signatures: SetAllButtonsSignature creates one flag per button at the
		/// current count.
		/// </summary>
		private List<string>		_buttons = new List<string>(5);
		private List<bool>		    _signatures = new List<bool>(5);

		private int 				_defaultButton = 0;
		/// <summary>
		/// -1 means no selection; only the response constructor or the setter changes it.
		/// </summary>
		private int 				_selectedButton = -1;

		private string				_userName = string.Empty;
		private bool				_handledByUser = false;
		#endregion Attributes

		#region Constructors
		private CommonErrorData() {}

		/// <summary>
		/// Builds a response. Buttons, signature flags and description stay empty, so
		/// IsAnySignatureRequired returns false and any IsSignatureRequired call indexes an empty
		/// list and throws ArgumentOutOfRangeException.
		/// </summary>
		public CommonErrorData(string syncId, uint selectedButton, string sendingApplicationName, bool handledByUser, string userName)
		{
			if (syncId == null)
			{
				throw new System.ArgumentNullException("Parameter 'syncId' must not be null.");
			}

			if (sendingApplicationName == null)
			{
				throw new System.ArgumentNullException("Parameter 'sendingApplicationName' must not be null.");
			}

			if (userName == null)
			{
				throw new System.ArgumentNullException("Parameter 'userName' must not be null.");
			}

			_syncId				= syncId;
			_type				= DialogType.ResponseToChallenge;
			_selectedButton		= (int)selectedButton;
			_defaultButton		= 0;
			_application 		= sendingApplicationName;
			_handledByUser		= handledByUser;
			_userName			= userName;
		}

		public CommonErrorData(DialogType type, string description, List<string> buttons, string syncId)
		{
			// 'description' must not be null
			if (description == null)
			{
				throw new System.ArgumentNullException("Parameter 'description' must not be null.");
			}

			// 'syncId' must not be null
			if (syncId == null)
			{
				throw new System.ArgumentNullException("Parameter 'syncId' must not be null.");
			}

			// 'buttons' must not be null
			if (buttons == null)
			{
				throw new System.ArgumentNullException("Parameter 'buttons' must not be null.");
			}

			// 'buttons' must not be empty
			if (buttons.Count == 0)
			{
				throw new System.ArgumentException("Parameter 'buttons' must contain at least 1 element.");
			}

			_type				= type;
			_description			= description;
			_syncId				= syncId;
			// Copies the caption references into the internal list, so later changes to the
			// caller's list do not reach this instance.
			_buttons.AddRange(buttons);
			// Left at 0 here; the overloads that take defaultButton replace it with a value from 1
			// to the button count.
			_defaultButton		= 0;
			// Must follow AddRange so the flag list gets exactly one entry per copied button.
			SetAllButtonsSignature(false);	// no signature required
		}

		public CommonErrorData(DialogType type, string description, List<string> buttons, string syncId, uint defaultButton)
			: this(type, description, buttons, syncId)
		{
			// The accepted range is 1..Count inclusive: with three buttons, 3 passes, while 4 or 0
			// throws ArgumentException.
			if (defaultButton > _buttons.Count)
            {
                throw new System.ArgumentException(
                      "Parameter 'defaultButton' must have a value between 1 and "
                    + _buttons.Count + ". Found invalid value " + defaultButton + ".");
            }

            if (defaultButton < 1)
            {
                throw new System.ArgumentException(
                      "Parameter 'defaultButton' must have a value between 1 and "
                    + _buttons.Count + ". Found invalid value " + defaultButton + ".");
            }

			_defaultButton = (int) defaultButton;
		}

		public CommonErrorData(DialogType type, string description, List<string> buttons, string syncId, uint defaultButton, string errorId)
			: this(type, description, buttons, syncId, defaultButton)
		{
			if (errorId == null)
				throw new System.ArgumentNullException("Parameter 'errorId' must not be null.");
			_errorId = errorId;
		}

		/// <summary>
		/// Makes the first button the default by passing 1 down the chain.
		/// </summary>
		public CommonErrorData(DialogType type, string description, List<string> buttons, string syncId, string errorId)
			: this(type, description, buttons, syncId, 1, errorId)
		{
		}

		public CommonErrorData(DialogType type, string description, List<string> buttons, string syncId, uint defaultButton, string errorId, string applicationName, string moduleName)
			: this(type, description, buttons, syncId, defaultButton, errorId)
		{
			if (applicationName == null)
			{
				throw new System.ArgumentNullException("Parameter 'applicationName' must not be null.");
			}

			if (moduleName == null)
			{
				throw new System.ArgumentNullException("Parameter 'moduleName' must not be null.");
			}

			_application = applicationName;
			_module = moduleName;
		}

		#endregion Constructors

		#region public properties
		public DialogType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public string ErrorId
		{
			get { return _errorId; }
			set 
			{ 
				if (value == null)
				{
					throw new System.ArgumentNullException("Value must not be null.");
				}
				_errorId = value; 
			}
		}


		public string SyncId
		{
			get { return _syncId; }
			set 
			{ 
				if (value == null)
				{
					throw new System.ArgumentNullException("Value must not be null.");
				}
				_syncId = value; 
			}
		}


		public string Application
		{
			get { return _application; }
			set { _application = (value == null) ? string.Empty : value; }
		}


		public string Module
		{
			get { return _module; }
			set { _module = (value == null) ? string.Empty : value; }
		}


		public string Description
		{
			get { return _description; }
			set 
			{ 
				if (value == null)
				{
					throw new System.ArgumentNullException("Value must not be null.");
				}
				_description = value; 
			}
		}


		/// <summary>
		/// Returns the internal list itself. Adding or removing captions through it does not resize
		/// the signature flags, so SetAllButtonsSignature has to be called again afterwards, and it
		/// resets every flag.
		/// </summary>
		public List<string> Buttons
		{
			get { return _buttons; }
		}

		/// <summary>
		/// The setter skips the 1..Count check that the constructors apply.
		/// </summary>
		public int DefaultButton
		{
			get { return _defaultButton; }
			set { _defaultButton = value; }
		}


		public int SelectedButton
		{
			get { return _selectedButton; }
			set { _selectedButton = value; }
		}


		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}


		public bool HandledByUser
		{
			get { return _handledByUser; }
			set { _handledByUser = value; }
		}

		#endregion public properties

		#region Methods
		/// <summary>
		/// Discards any per-button settings and rebuilds the flags from the current button count;
		/// for example, three buttons and true gives [true, true, true].
		/// </summary>
		public void SetAllButtonsSignature(bool isSignatureRequired)
		{
			_signatures.Clear();
			for (int i=0; i < _buttons.Count; i++)
			{
				_signatures.Add(isSignatureRequired);
			}
		}

		/// <summary>
		/// Takes a 1-based button number: button 1 reads flag 0.
		/// </summary>
		public bool IsSignatureRequired(int buttonNumber)
		{
			return _signatures[buttonNumber - 1];
		}

		/// <summary>
		/// Takes a 0-based index, unlike IsSignatureRequired; index 0 is button 1. An index outside
		/// the flag list throws ArgumentOutOfRangeException.
		/// </summary>
		public void SetSignatureRequiredForButtonIndex(int buttonIndex, bool newValue)
		{
			_signatures[buttonIndex] = newValue;
		}

		/// <summary>
		/// Returns on the first true flag. With no flags, as after the response constructor, the
		/// result is false.
		/// </summary>
		public bool IsAnySignatureRequired()
		{
			bool isRequired = false;

			for (int i=0; i < _signatures.Count; i++)
			{
				if (_signatures[i])
				{
					isRequired = true;
					break;
				}
			}

			return isRequired;
		}
		#endregion Methods
	}
}

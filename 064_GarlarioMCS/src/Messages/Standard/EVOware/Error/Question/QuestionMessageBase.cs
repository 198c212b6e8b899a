#region Using

using System;
using System.Collections;
using System.Collections.Generic;

#endregion

namespace Garlario.MCS.Messages.Standard.EVOware.Error.Question
{
	/// <summary>
	/// Summary description for QuestionMessageBase.
	/// </summary>
	public abstract class QuestionMessageBase : ErrorMessageBase
	{
		#region Constructors

	    protected QuestionMessageBase(TargetReceiverDevice receiverDevicetype)
            : base(receiverDevicetype)
        {
        }

	    /// <summary>
	    /// Builds a question to send. InitializeButtons reads captions from the API message, so it
	    /// must run after the base constructor has stored ApiMsg.
	    /// </summary>
	    protected QuestionMessageBase(EVOApiErrorMsg.XmlMsgBase inApiMsg) : base(inApiMsg)
		{
			_buttons = InitializeButtons();
			// That´s important!!!!
			MsgID = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Parses an incoming question; the base constructor has already parsed the XML, so the
		/// button captions are available.
		/// </summary>
		protected QuestionMessageBase(string inMessage) : base(inMessage)
		{
			_buttons = InitializeButtons();
		}
		#endregion
		#region Members

        /// <summary>
        /// Static cache, one entry per filter path (per question type, and per code for a message
        /// box): the filter file is read once per entry per process.
        /// </summary>
        private static Dictionary<string, Button[]> _messageButtonConfigHash = new Dictionary<string, Button[]>();

	    private Button[] _buttons;
		// Set once this instance's buttons got the filter configuration, so later reads of
		// Buttons do not reset a counter AutomaticlyRespond has already lowered.
		private bool _buttonsFiltered;
		/// <summary>
		/// A derived class can hide a button at runtime by giving it a label that starts with this
		/// prefix; Buttons then leaves it out.
		/// </summary>
		public const string DYNAMICALLY_DISABLED_BUTTON_PREFIX = "###DiSaBleD###";

	    #endregion 
		#region Class Button

		public class Button
		{
			// Filename of the Msgfilter file
            public const string FILTER_FILENAME = "EvowareApiMessageFilter";
			public enum TypeEnum
			{
				Normal = 0,
				Default,
				Automatic
			}
		
			#region Constructors
			/// <summary>
			/// Removes every '&amp;' (mnemonic markers) and maps the label to a response, ignoring
			/// case and surrounding spaces; for example "&amp;Retry " gives retry. Unknown labels
			/// give other.
			/// </summary>
			public Button(string inLabel)
			{
				_label = inLabel.Replace("&",string.Empty);
				string normalizedLabel = _label.ToLower().Trim();
				switch(normalizedLabel)
				{
					case "ok":
						_response = EVOApiErrorMsg.ErrorResponseOption.ok;
						break;
					case "cancel":
						_response = EVOApiErrorMsg.ErrorResponseOption.cancel;
						break;
					case "ignore":
						_response = EVOApiErrorMsg.ErrorResponseOption.ignore;
						break;
					case "abort":
						_response = EVOApiErrorMsg.ErrorResponseOption.abort;
						break;
					case "retry":
						_response = EVOApiErrorMsg.ErrorResponseOption.retry;
						break;
					case "yes":
						_response = EVOApiErrorMsg.ErrorResponseOption.yes;
						break;
					case "no":
						_response = EVOApiErrorMsg.ErrorResponseOption.no;
						break;
					case "help":
						_response = EVOApiErrorMsg.ErrorResponseOption.help;
						break;
					default:
						_response = EVOApiErrorMsg.ErrorResponseOption.other;
						break;
				}
			}

			/// <summary>
			/// The explicit option replaces whatever the label mapping chose.
			/// </summary>
			public Button(string inLabel , EVOApiErrorMsg.ErrorResponseOption inOption) : this(inLabel)
			{
				_response = inOption;
			}
			#endregion
			#region Mebers

			private string _label;
			private EVOApiErrorMsg.ErrorResponseOption _response;
            private TypeEnum _type;
			private int _automatedResponses;
			#endregion
			#region Properties 
			public EVOApiErrorMsg.ErrorResponseOption ResponseOption
			{
				get
				{
					return _response;
				}
			}
			
			public bool Visible
			{
				get
				{
					return _visible;
				}
				set
				{
					_visible = value;
				}
			}
			private bool _visible = true;

			public TypeEnum Type
			{
				get
				{
					return _type;
				}
				set
				{
					_type = value;
				}
			}
			
			public int AutomatedResponses
			{
				get
				{
					return _automatedResponses;
				}
				set
				{
					_automatedResponses = value;
				}
			}
			
			public string Label
			{
				get
				{
					return _label;
				}
				set
				{
					_label = value;
				}
			}

			#endregion
			#region Methods
			/// <summary>
			/// Decrements the counter on every call, whether or not it answers. With
			/// AutomatedResponses 2 it answers twice, then stops once the counter goes below zero.
			/// </summary>
			public bool AutomaticlyRespond(string messageId)
			{
				_automatedResponses--;
				bool automaticlyResponded = (_automatedResponses >=0 && _type == TypeEnum.Automatic);
				
				if (automaticlyResponded)
				{
				    if (messageId == null)
				        throw new ArgumentNullException("Parameter 'messageId' must not be null.");
				    
					new Answer.Response(_response,messageId).Send();
				}
				
				return automaticlyResponded;
			}
			#endregion

		    #region Overrides of Object

            /// <summary>
            /// Determines whether the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>.
            /// </summary>
            /// <returns>
            /// true if the specified object  is equal to the current object; otherwise, false.
            /// </returns>
            /// <param name="obj">The object to compare with the current object. </param>
            public override bool Equals(object obj)
		    {
				// A direct cast: a non-Button argument throws InvalidCastException and null throws
				// NullReferenceException, rather than returning false.
				Button button = (Button)obj;
				if( ! _label.Equals( button._label ))
				{
					Garlario.LoggerWrapper.Log.LogDebug("The _label is not equal this._label is: " + _label + " obj._label is " + button._label );
					return false;
				}
				if( _response != button._response )
				{
					Garlario.LoggerWrapper.Log.LogDebug("The _response is not equal this._response is: " + _response + " obj._response is " + button._response );
					return false;
				}
				if( ! _type.Equals( button._type ))
				{
					Garlario.LoggerWrapper.Log.LogDebug("The _type is not equal this._type is: " + _type + " obj._type is " + button._type );
					return false;
				}
				if( _automatedResponses != button._automatedResponses )
				{
					Garlario.LoggerWrapper.Log.LogDebug("The _automatedResponses is not equal this._automatedResponses is: " + _automatedResponses + " obj._automatedResponses is " + button._automatedResponses );
					return false;
				}
				if( _visible != button._visible )
				{
					Garlario.LoggerWrapper.Log.LogDebug("The _visible is not equal this._visible is: " + _visible + " obj._visible is " + button._visible );
					return false;
				}
				return true;
			}
            /// <summary>
            /// Serves as a hash function for a particular type. 
            /// </summary>
            /// <returns>
            /// A hash code for the current <see cref="T:System.Object"></see>.
            /// </returns>
            public override int GetHashCode()
            {
                // Uses the reference hash, so buttons that compare equal can still hash
                // differently.
                return base.GetHashCode();
            }

            /// <summary>
            /// Returns a string that represents the current object.
            /// </summary>
            /// <returns>
            /// A string that represents the current object.
            /// </returns>
		    public override string ToString()
		    {
		        return _label;
		    }
		    #endregion
		
		}
		#endregion 

		#region Subscriptes

		protected virtual string ButtonsXpathExpression
		{
			get
			{
				return "EvowareApiMessageFilter/" + this.GetType().Name + "/*";
			}
	   
		}
		/// <summary>
		/// Applies the filter file to the buttons and returns only the visible ones that do not
		/// carry the disable prefix.
		/// </summary>
		public virtual Button[] Buttons
		{
			get
			{
				
				if(!_messageButtonConfigHash.ContainsKey(ButtonsXpathExpression))
				{
					
					#region read new filter
					string filepath = Interface.Instance.SchemaLocationProvider.SchemaLocation + System.IO.Path.DirectorySeparatorChar + "EvowareApiMessageFilter.xml";
					
					Utilities.Xml.XmlValidatingDoc messageFilterCfg = new Utilities.Xml.XmlValidatingDoc("EvowareApiMessageFilter.xsd",Interface.Instance.SchemaLocationProvider.SchemaLocation);
					messageFilterCfg.Load(filepath);
					if(!messageFilterCfg.blError)
                    { // inserting new onfigurations into config hash
                        Garlario.LoggerWrapper.Log.LogDebug(ButtonsXpathExpression);
						System.Xml.XmlNodeList buttonNodeList = messageFilterCfg.SelectNodes(ButtonsXpathExpression);
						// in case of any configuration error we ignore all configurations, to guarantee that all messages are visible
						if(buttonNodeList.Count == _buttons.Length)
						{
						int i = 0;
							foreach(Button currentButton in _buttons)
							{
								try
								{
									// Any missing attribute or unparsable value throws. The catch
									// then leaves that button unchanged and moves on to the next
									// one.
									System.Xml.XmlElement currentMessageConfig = (System.Xml.XmlElement) buttonNodeList[i];
									if(currentMessageConfig.Attributes["Visible"].Value.ToLower() == "true")
									{
										currentButton.Type =(Button.TypeEnum) Enum.Parse(
											typeof(Button.TypeEnum),
											currentMessageConfig.Attributes["Type"].Value,
											true);
								
										if(currentMessageConfig.Attributes["AutomatedResponses"] != null)
										{
											currentButton.AutomatedResponses = int.Parse(currentMessageConfig.Attributes["AutomatedResponses"].Value);
										}
										currentButton.Visible   = true;
									}
									else
									{
										// In this implentation, we dont need to Enum.Parse when configets an entry as invisible 
										currentButton.Visible = false;
									}
								}
								catch(Exception)
								{
								    LoggerWrapper.Log.LogWarn("Invalid message filtering configuration. Message '" + MsgName + "' contains invalid child '" + buttonNodeList[i].Name + "'.");
								}
								i++;
							}
						}
						else
                        {
						    LoggerWrapper.Log.LogWarn("'" + ButtonsXpathExpression + "' did not return " + _buttons.Length + " elements. Therefore '" + MsgName + "' _buttons Array will NOT be filtered.");
						}
					}
					else
					{
						Garlario.LoggerWrapper.Log.LogWarn("Validation error : " + messageFilterCfg.strError);
					}
					// The cache is written even when validation or the count check failed, so a
					// bad filter file is not retried until the process restarts.
					// A copy is cached, so what this instance's AutomaticlyRespond counts down
					// does not lower the value later instances copy.
					_messageButtonConfigHash[ButtonsXpathExpression] = Array.ConvertAll(_buttons, b => new Button(b.Label, b.ResponseOption)
						{ Visible = b.Visible, Type = b.Type, AutomatedResponses = b.AutomatedResponses });
					#endregion
				}
				else if (!_buttonsFiltered)
				{
                    // overwrite default button config with configured values
					Button[] buttons = _messageButtonConfigHash[ButtonsXpathExpression];
					// Visible, Type and AutomatedResponses are copied over from the cached configuration.
					for(int i=0 ; i < _buttons.Length && i < buttons.Length ; i++)
					{
						_buttons[i].Visible = buttons[i].Visible;
						_buttons[i].Type = buttons[i].Type;
						_buttons[i].AutomatedResponses = buttons[i].AutomatedResponses;
                    }
				}
				_buttonsFiltered = true;
				
				ArrayList visibleButtons = new ArrayList();
				foreach(Button currButton in _buttons)
                {
                    // DYNAMIC BUTTON LOGIC
                    // Remove invisible buttons AND automatically disabled buttons.
                    // This is done, when a button labels starts with a given pattern, so the derived 
                    // message class may decide during runtime, which buttons are visible.
				    if(currButton.Visible && ! currButton.Label.StartsWith(DYNAMICALLY_DISABLED_BUTTON_PREFIX ))
                        visibleButtons.Add(currButton);
                    
                }

				return (Button[]) visibleButtons.ToArray((typeof(Button)));
			}
		}
		
		/// <summary>
		/// Returns the first button of type Automatic, whether visible or not, or null when there
		/// is none.
		/// </summary>
		public Button AutomaticButton
		{
			get
			{
				Button automaticButton = null;
				foreach(Button tmp in _buttons)
				if(tmp.Type == QuestionMessageBase.Button.TypeEnum.Automatic)
				{
					automaticButton = tmp;
					break;
				}
			return automaticButton;
			}
		}
		#endregion subscriptes
		#region Methods to implement
		protected abstract Button[] InitializeButtons();
		#endregion
		#region Properties to implement 
		public abstract string DisplayString{get;}
		#endregion
	}
}

/*
 * Holds one received message as a serializable value: its level, consecutive number, text, id,
 * receipt time and class. The full constructor rejects a null text or id. The parameterless
 * constructor and the setters accept anything, so Message and MessageId can be null there.
 */
using System;

namespace Garlario.TELDARA.Shared.Parameters
{
	[Serializable]
	public class FactsMessageData
	{
		#region enums
		public enum MessageLevel 
		{
			Info	= 0,
			Warning = 1,
			Error   = 2
		}
		#endregion enums

		#region Attributes
		/// <summary>
		/// Info unless the full constructor or the setter supplies another level.
		/// </summary>
		private MessageLevel		_level = MessageLevel.Info;
		private uint				_number;
		private string				_message;
		private string				_messageId;
		private DateTime			_received;
		private int					_messageClass;

		#endregion Attributes

		#region public properties
		public MessageLevel ErrorLevel
		{
			get { return _level; }
			set { _level = value; }
		}

		public uint ConsecutiveNumber
		{
			get { return _number; }
			set { _number = value; }
		}


		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}


		public string MessageId
		{
			get { return _messageId; }
			set { _messageId = value; }
		}


		public DateTime Received
		{
			get { return _received; }
			set { _received = value; }
		}

		public int MessageClass
		{
			get { return _messageClass; }
			set { _messageClass = value; }
		}

		#endregion public properties

		#region Constructors
		/// <summary>
		/// Leaves Message and MessageId null, ConsecutiveNumber and MessageClass at 0, Received at
		/// DateTime's default value and the level at Info.
		/// </summary>
		public FactsMessageData() {}

		public FactsMessageData(uint		    consecutiveNumber,
                                string 			message,
                                string 			messageId,
                                DateTime   		received, 
                                int				messageClass,
                                MessageLevel	level)
		{
			if (message == null)
			{
				throw new ArgumentNullException("Parameter 'message' must not be null.");
			}
			if (messageId == null)
			{
				throw new ArgumentNullException("Parameter 'messageId' must not be null.");
			}
				
			_number = consecutiveNumber;
			_message = message;
			_messageId = messageId;
			_received = received;
			_messageClass = messageClass;
			_level = level;
		}

		#endregion Constructors
    }
}

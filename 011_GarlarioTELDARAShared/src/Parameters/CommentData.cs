using System;
using System.Text;

namespace Garlario.TELDARA.Shared.Parameters
{
	[Serializable]
	public class CommentData
	{
		#region Attributes
		private string			_comment 				= String.Empty;
	    private string			_processName            = String.Empty;
		private string			_scriptName             = String.Empty;
	    private DateTime	    _timeStamp              = DateTime.Now;
        private RunnableBase	_associatedRunnable     = null;
		#endregion Attributes

		#region Constructors
		/// <summary>
		/// The private parameterless constructor leaves the names and comment empty; public callers
		/// must supply all three strings.
		/// </summary>
		private CommentData() {}

		/// <summary>
		/// Assigns through the properties so their null checks apply here too.
		/// </summary>
		public CommentData(string processName, string scriptName, string commentText)
		{
			ProcessName = processName;
			ScriptName  = scriptName;
			Comment     = commentText;
		}
		#endregion

		#region Properties
		public string Comment
		{
			get { return _comment; }
			set 
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value for Comment must not be null.");
				}
				_comment = value; 
			}
		}

		public string ProcessName
		{
			get { return _processName; }
			set 
			{ 
				if (value == null)
				{
					throw new ArgumentNullException("Value for _processName must not be null.");
				}
				_processName = value; 
			}
		}

		public string ScriptName
		{
			get { return _scriptName; }
			set 
			{ 
				if (value == null)
				{
					throw new ArgumentNullException("Value for _scriptName must not be null.");
				}
				_scriptName = value; 
			}
		}

		public DateTime TimeStamp
		{
			get {return _timeStamp;}
			set {_timeStamp = value;}
		}

        public RunnableBase AssociatedRunnable
        {
            get {return _associatedRunnable;}
            set {_associatedRunnable = value;}
        }
		#endregion Properties

		#region Methods
		/// <summary>
		///		Splits the internal comment to format in a way that no lines are
		///		longer than maxLength. Words will be splitted at the blanks.
		/// </summary>
		/// <param name="maxLength"></param>
		/// <returns></returns>
		public string SplitToMaxLength(uint maxLength)
		{
			if (maxLength < 30)
				maxLength = uint.MaxValue; // User wants complete text

			string			result = null;
			string			newLine = Environment.NewLine;
			StringBuilder	stb = new StringBuilder(0x140);

			// Split the given comment string into a string array containing
			// all the discrete words (separated by blanks).
			string	spanningLines = _comment.Replace(newLine, "\n");
			// Both the platform newline and a lone LF become blanks, so existing line breaks are
			// rewrapped; a lone CR is kept.
			spanningLines = spanningLines.Replace('\n', ' ');
			// Consecutive blanks yield empty entries; each is still appended as a single blank.
			string[] splitted = spanningLines.Split(' ');

			int     lineLen = 0;
			int     countLines = 0;

			// Loop through the array and compose all discrete words to 
			// 'newly' build lines with a maximum length defined by the
			// maxLength parameter. All words lines will also be separated
			// by blanks.
			foreach (string s in splitted)
			{
				// Every word carries its trailing blank, and that blank counts toward the line
				// length, so output lines end with a blank.
				string aWord = s + " ";

				// Test if the word has enough space for its own new line
				if (aWord.Length > maxLength)
				{
					// The given max size is to small to fit in the current line(s).
					if (countLines > 0)
					{
						// The preceeding line should not be empty,
						// End it and add a line feed control character.
						stb.Append(newLine);
						lineLen = 0;
						countLines++;
					}
					// Add the oversized word complete in a new line.
					stb.AppendLine(aWord);
					countLines++;
					lineLen = 0;
					continue;
				}

				// Summed as UInt64 so it compares with the unsigned maxLength without narrowing it
				// to int. With maxLength 30, a line at 26 plus "test " (5) gives 31, so "test "
				// starts a new line.
				UInt64 newLen = (UInt64)lineLen + (UInt64)aWord.Length;
				if (newLen > maxLength)
				{
					// No more room in the current line
					// End it and add a line feed control character.
					stb.Append(newLine);
					lineLen = 0;
					countLines++;

					// Append the current word so the preceeding added 
					// control character and the beginning of the new line.
					stb.Append(aWord);
					lineLen = aWord.Length;
					continue;
				}
				
				stb.Append(aWord);
				lineLen = (int) newLen;
			}

			// Build the result string and return it.
			result = stb.ToString();
			return result;
		}

		#endregion Methods
	}
}

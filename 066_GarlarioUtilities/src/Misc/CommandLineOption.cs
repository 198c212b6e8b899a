/*
 * Parses a command-line array into a table of option names and argument strings, using Windows
 * rules ("/name=value") or POSIX rules ("-name value") chosen at construction. The constructor
 * runs the chosen parser once and also keeps every raw argument. Options without an argument map
 * to an empty string. The query methods then only read that table.
 */
#region Using Directives

using System;
using System.Collections;
using System.Xml.XPath;

#endregion

namespace Garlario.Utilities.Misc
{
	/// <summary>
	/// Simple parser for command line arguments.
	/// </summary>
	public class CommandLineOption
	{
		public enum ParseMode : int
		{
			Windows = 0,
			POSIX = 1,
		}
		private ParseMode _mode;
		/// <summary>
		/// Options found in the specified string.
		/// </summary>
		private Hashtable _options = new Hashtable();
		public Hashtable Options
		{
			get { return _options; }
		}
		/// <summary>
		/// All raw arguments after parsing.
		/// </summary>
		private ArrayList _rawArguments = new ArrayList();
		public ArrayList RawArgs
		{
			get { return _rawArguments; }
		}
		public ParseMode Mode 
		{
			get { return _mode; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="args">Commandline as array.</param>
		public CommandLineOption(string[] args, ParseMode extMode)
		{
			_mode = extMode;
			if (_mode.Equals(ParseMode.Windows))
				ParseWindows(args);
			else
				ParsePosix(args);

			foreach (string a in args)
				_rawArguments.Add(a);
		}

		/// <summary>
		/// For example, "/out=a.txt" gives out → "a.txt" and "/v" gives v → "". Only the text
		/// between the first and second "=" is kept, and arguments without "/" are ignored.
		/// </summary>
		protected void ParseWindows(string[] args)
		{
			foreach(string s in args)
			{
				if(s.StartsWith("/"))
				{
					string tempStr = s.Substring(1, s.Length - 1);
					if (tempStr != null && tempStr.Length > 0)
					{
						string argument = "";
						string[] nameAndArgument = tempStr.Split("=".ToCharArray());
						if (nameAndArgument.GetLength(0) > 1)
						{
							argument = nameAndArgument[1];
						}
						// Hashtable.Add throws on a repeated option name.
						_options.Add(nameAndArgument[0], argument);
					}
				}
			}
		}

		/// <summary>
		/// For example, "-o file -v" gives o → "file" and v → "". A word is taken as the argument
		/// only of the option just before it.
		/// </summary>
		protected void ParsePosix(string[] args)
		{
			bool prefix = false;
			string last = null;
			uint counter = 0;

			foreach(string s in args)
			{
				counter++;
				bool match = s.StartsWith("-");
				if(prefix)
				{
					string argument;
					if(match == false)
						argument  = s;
					else
						argument = "";

					prefix = false;
					if (last != null)
					{
						_options.Add(last, argument);
						last = null;
					}
					//Gefunden
					if(match)
					{
						last = s.Substring(1, s.Length - 1);
						if (last != null && last.Length > 0)
						{
							prefix = true;
						}
					}	
				}
				else if (match)
				{
					last = s.Substring(1, s.Length - 1);
					if (last != null && last.Length > 0)
					{
						prefix = true;
					}
				}
				# region Add_raw_command
				// The last option has no following word to complete it, so it is stored here with
				// an empty argument.
				if ((match == true) && (last != null) && (counter == args.GetLength(0)))
				{
					_options.Add(last, "");
				}
				#endregion
			}
		}

		/// <summary>
		/// IsOption
		/// </summary>
		public bool IsOptionPresent(string search)
		{
			return _options.ContainsKey(search);
		}

		/// <summary>
		/// HasOptionAnArgument
		/// </summary>
		public bool HasOptionAnArgument(string search)
		{
			if(_options.ContainsKey(search) == false)
				return false;

			return ((string)_options[search]).Length > 0;
		}

		/// <summary>
		/// RetrieveOptionArgument
		/// </summary>
		public string RetrieveOptionArgument(string search)
		{
    
			// The Hashtable indexer returns null for a name that is not present.
			return (string)_options[search];
		}
	}
}

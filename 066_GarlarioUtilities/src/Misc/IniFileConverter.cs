/*
 * Reads an INI-style text file once, in the constructor, into a table of section names, each
 * mapped to a table of keys and values. The lookup methods then only read that table and return
 * null for unknown sections or keys. Any read or parse exception is swallowed, leaving whatever
 * was stored before it.
 */
using System;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;

namespace Garlario.Utilities.Misc
{
	/// <summary>
	/// Summary description for IniFileConverter.
	/// </summary>
	public class IniFileConverter
	{
		private Hashtable _sectionHash = new Hashtable();

		public Hashtable SectionHash 
		{
			get 
			{
				return this._sectionHash;
			}
		}

		public IniFileConverter(string fileName)
		{
			StreamReader sr = null;
			
			try
			{
				sr = new StreamReader(Path.GetFullPath(fileName));
				string contents = sr.ReadToEnd();
				// Neither pattern is anchored, so a line counts as a section if it contains
				// bracketed text anywhere.
				const string sectionPattern = @"\s*\[.+\]\s*";
				const string keyvaluePattern = @"\s*\w+=.*";
				string[] sourceLines = contents.Replace(Environment.NewLine, "\n").Split("\n".ToCharArray());
				Hashtable sectionKeyValueHash = null;
				foreach(string line in sourceLines)
				{
					Match sectionLine = Regex.Match(line, sectionPattern, RegexOptions.None);
					if(sectionLine.Success)
					{
						string sectionString = sectionLine.Value.Trim();
						// Strips the brackets: "  [Main] " trims to "[Main]", then becomes "Main".
						sectionString = sectionString.Substring(1, sectionString.Length - 2);
						sectionKeyValueHash = new Hashtable();
						_sectionHash.Add(sectionString, sectionKeyValueHash);
					}
					else
					{
						Match keyvalue = Regex.Match(line, keyvaluePattern, RegexOptions.None);
						if(keyvalue.Success)
						{
							// Splitting on the first "=" only keeps the rest of the line as the
							// value, so "a=b=c" stores "b=c".
							string[] keyvalueString = line.TrimStart().Split("=".ToCharArray(), 2);
							string key = keyvalueString[0];
							string value = "";
							if(keyvalueString.GetLength(0) > 1)
							{
								value = keyvalueString[1];
							}
							// Each pair goes into the most recently seen section. Hashtable.Add
							// throws on a repeated key, and the catch then ends parsing.
							sectionKeyValueHash.Add(key, value);
						}
					}
				}
			}
			catch(Exception)
			{
			}
			finally
			{
				if(sr != null)
				{
					sr.Close();
				}
			}
		}

		public Hashtable GetSectionKeyValueHash(string sectionName)
		{
			return (Hashtable) this._sectionHash[sectionName];
		}

		public string GetValueForKeyInSection(string sectionName, string key)
		{
			Hashtable sectionHash = this.GetSectionKeyValueHash(sectionName);
			if(sectionHash == null)
			{
				return null;
			}
			else
			{
				return (string) sectionHash[key];
			}
		}
	}
}

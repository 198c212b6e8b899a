/*
 * Implements the Windows profile calls that IniFile makes, working directly on the INI text. Every
 * call reads the whole file into a list of lines through ReadLines. FindSection then narrows the
 * list to one section's line range, and FindKey searches only inside that range. Write calls
 * rewrite the whole file. Nothing is cached between calls, so each call sees the file as it is on
 * disk at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvoInstrument
{
	/// <summary>
	/// The Windows profile functions IniFile calls, over the INI file itself: sections and keys
	/// are found without regard to case, values are trimmed, lines without '=' (comments, the
	/// checksum line) are kept but never read as keys, and files are written with CRLF.
	/// </summary>
	public partial class IniFile
	{
		/// <summary>
		/// Covers three cases: a null key removes the section, a null val removes the key, and
		/// otherwise the key is set or added. A missing section is created only when both key and
		/// val are given. Removing something that is absent returns true without writing the file.
		/// Every path that does not throw returns true.
		/// </summary>
		private static bool WritePrivateProfileString( string section, string key, string val, string filePath )
		{
			List<string> lines = ReadLines( filePath );
			int start, end;
			if ( !FindSection( lines, section, out start, out end ) )
			{
				if ( key == null || val == null )
					return true;
				lines.Add( "[" + section + "]" );
				// A freshly appended header gets an empty range at the end of the list, so the
				// insert below places the key directly after it.
				start = lines.Count;
				end = lines.Count;
			}
			// start - 1 is the header line. For a header at index 3 with the next header at 7,
			// start is 4 and end is 7, so indices 3 to 6 (end - start + 1 = 4 lines) are removed.
			if ( key == null )
			{
				// A null key removes the whole section, header included.
				lines.RemoveRange( start - 1, end - start + 1 );
			}
			else
			{
				// Only the first matching key in the section is replaced or removed; later
				// duplicates stay.
				int index = FindKey( lines, start, end, key );
				if ( val == null )
				{
					if ( index >= 0 )
						lines.RemoveAt( index );
				}
				else if ( index >= 0 )
					lines[index] = key + "=" + val;
				else
				{
					// New keys follow the last non-empty line of the section.
					int insert = end;
					// With [A], x=1, a blank line, then [B], the new key goes after x=1, and the
					// blank line before [B] is kept.
					while ( insert > start && lines[insert - 1].Trim().Length == 0 )
						insert--;
					lines.Insert( insert, key + "=" + val );
				}
			}
			// Output uses Encoding.Default, the same encoding ReadLines uses, and ends with one
			// CRLF.
			File.WriteAllText( filePath, string.Join( "\r\n", lines.ToArray() ) + "\r\n", Encoding.Default );
			return true;
		}

		/// <summary>
		/// def is returned only for a missing section or key. A present value such as 12ab gives
		/// 12, while abc, an empty value, a lone - or a number too large for int all give 0.
		/// </summary>
		private static int GetPrivateProfileInt( string section, string key, int def, string filePath )
		{
			string value = ReadValue( section, key, filePath );
			if ( value == null )
				return def;
			// Only the leading digits count, as with the Windows function.
			int length = value.StartsWith( "-" ) ? 1 : 0;
			while ( length < value.Length && char.IsDigit( value[length] ) )
				length++;
			int result;
			return int.TryParse( value.Substring( 0, length ), out result ) ? result : 0;
		}

		/// <summary>
		/// Copies at most size - 1 characters into retVal, clearing it first, and returns that
		/// count. With size 5, the value abcdefg becomes abcd and 4 is returned. A null def counts
		/// as empty.
		/// </summary>
		private static int GetPrivateProfileString( string section, string key, string def, StringBuilder retVal, int size, string filePath )
		{
			string value = ReadValue( section, key, filePath );
			if ( value == null )
				value = def == null ? "" : def;
			if ( value.Length > size - 1 )
				value = value.Substring( 0, size - 1 );
			retVal.Length = 0;
			retVal.Append( value );
			return value.Length;
		}

		/// <summary>
		/// Each trimmed line that is neither blank nor starts with ';' is written followed by a
		/// zero byte, and one more zero ends the list. For a=1, b=2 and size 10: 0+3+2 fits, so
		/// count becomes 4; 4+3+2 fits, so count becomes 8; then retVal[8] is the final zero. A
		/// missing section writes one zero and returns 0.
		/// </summary>
		private static int GetPrivateProfileSection( string section, byte[] retVal, int size, string filePath )
		{
			List<string> lines = ReadLines( filePath );
			int start, end, count = 0;
			if ( FindSection( lines, section, out start, out end ) )
			{
				for ( int i = start; i < end; i++ )
				{
					string line = lines[i].Trim();
					if ( line.Length == 0 || line.StartsWith( ";" ) )
						continue;
					byte[] entry = Encoding.Default.GetBytes( line );
					if ( count + entry.Length + 2 > size )
						break;
					Array.Copy( entry, 0, retVal, count, entry.Length );
					count += entry.Length;
					retVal[count++] = 0;
				}
			}
			retVal[count] = 0;
			return count;
		}

		/// <summary>
		/// Returns null when the section or key is missing. Otherwise it returns the text after the
		/// first '=', trimmed, with one matching pair of outer quotes removed: "a b" becomes a b,
		/// but "a b' is kept as it is.
		/// </summary>
		private static string ReadValue( string section, string key, string filePath )
		{
			List<string> lines = ReadLines( filePath );
			int start, end;
			if ( !FindSection( lines, section, out start, out end ) )
				return null;
			int index = FindKey( lines, start, end, key );
			if ( index < 0 )
				return null;
			string value = lines[index].Substring( lines[index].IndexOf( '=' ) + 1 ).Trim();
			if ( value.Length >= 2 && ( value[0] == '"' || value[0] == '\'' ) && value[value.Length - 1] == value[0] )
				value = value.Substring( 1, value.Length - 2 );
			return value;
		}

		/// <summary>
		/// A missing file gives an empty list, so a later write creates the file. Trailing newlines
		/// are dropped before splitting, so the final line break adds no empty entry. A file with
		/// no text splits into one empty string, which the next check clears.
		/// </summary>
		private static List<string> ReadLines( string filePath )
		{
			List<string> lines = new List<string>();
			if ( File.Exists( filePath ) )
				lines.AddRange( File.ReadAllText( filePath, Encoding.Default ).Replace( "\r\n", "\n" ).TrimEnd( '\n' ).Split( '\n' ) );
			if ( lines.Count == 1 && lines[0].Length == 0 )
				lines.Clear();
			return lines;
		}

		/// <summary>start: first line after the header; end: the next header or the end.</summary>
		private static bool FindSection( List<string> lines, string section, out int start, out int end )
		{
			start = end = -1;
			// The first header matching the section name wins; scanning continues only to find the
			// next header, which ends the range.
			for ( int i = 0; i < lines.Count; i++ )
			{
				string line = lines[i].Trim();
				if ( line.StartsWith( "[" ) && line.EndsWith( "]" ) )
				{
					if ( start >= 0 )
					{
						end = i;
						return true;
					}
					if ( string.Compare( line.Substring( 1, line.Length - 2 ).Trim(), section, true ) == 0 )
						start = i + 1;
				}
			}
			end = lines.Count;
			return start >= 0;
		}

		private static int FindKey( List<string> lines, int start, int end, string key )
		{
			for ( int i = start; i < end; i++ )
			{
				int equals = lines[i].IndexOf( '=' );
				// equals > 0 skips lines that start with '='. The key part is trimmed and compared
				// without regard to case.
				if ( equals > 0 && string.Compare( lines[i].Substring( 0, equals ).Trim(), key, true ) == 0 )
					return i;
			}
			return -1;
		}
	}
}

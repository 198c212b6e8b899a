using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Garlario.Utilities.Misc;

namespace Garlario.Utilities.SOE
{
	/// <summary>
	/// Lgc file, immutable
	/// </summary>
	[Serializable]
	public class Lgc
	{
		private string _version;
		private string _plate;
		private string _rack;
		private DateTime _createdDate;
		private DateTime _lastModifiedDate;
		private LgcItem[] _items;

		/// <summary>
		/// The pattern is loaded once from an embedded resource; a new Regex is built on every
		/// access.
		/// </summary>
		static private string _regexPattern;

		#region Static

		/// <summary>
		/// Regex to parse multiple qm items, built from a [cached] pattern
		/// </summary>
		protected static Regex Regex
		{
			get
			{
				if (string.IsNullOrEmpty(_regexPattern))
				{
					using (Stream s = typeof(Lgc).Assembly.GetManifestResourceStream(@"Garlario.Utilities.SOE.Connect Format (.LGC).Regex.txt"))
					{
						using (TextReader textReader = new StreamReader(s))
						{
							_regexPattern = textReader.ReadToEnd();
						}
					}
				}

				return new Regex(_regexPattern, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
			}
		}

		#endregion

		/// <summary>
		/// (Constant) Version of the Lgc file format itself, currently 3
		/// </summary>
		public string Version
		{
			get
			{
				return _version;
			}
		}

		/// <summary>
		/// Labware/plate label (i.e. barcode)
		/// </summary>
		public string Plate
		{
			get
			{
				return _plate;
			}
		}

		/// <summary>
		/// Rack label (i.e. barcode)
		/// </summary>
		public string Rack
		{
			get
			{
				return _rack;
			}
		}

		/// <summary>
		/// Date of first creation
		/// </summary>
		public DateTime CreatedDate
		{
			get
			{
				return _createdDate;
			}
		}

		/// <summary>
		/// Date of last modification
		/// </summary>
		public DateTime LastModifiedDate
		{
			get
			{
				return _lastModifiedDate;
			}
		}

		/// <summary>
		/// Concentration (Qms) of the sample, copied from the jobs file
		/// </summary>
		public LgcItem[] Items
		{
			get
			{
				return _items;
			}
		}

		/// <param name="plate">Labware/plate label (i.e. barcode)</param>
		public Lgc(string plate, string rack, DateTime createdDate, DateTime lastModifiedDate, LgcItem[] items)
		{
			Tools.AssertNotNullOrEmpty("plate", plate);
			Tools.AssertNotNullOrEmpty("rack", rack);
			Tools.AssertNotNull("items", items);

			if (createdDate > lastModifiedDate)
			{
				throw new ArgumentException(string.Format("Date of creation {0} is newer than the date of last modification {1}", createdDate, lastModifiedDate));
			}

			// The version is always "3" here, also for parsed files; the version group read in
			// Parse is not stored.
			_version		= "3";
			_plate			= plate;
			_rack			= rack;
			_createdDate	= createdDate;
			_lastModifiedDate= lastModifiedDate;
			_items			= items;
		}

		/// <summary>
		/// Static constructor. Parses the string into a Lgc object
		/// </summary>
		public static Lgc Parse(string value)
		{
			Tools.AssertNotNullOrEmpty("Value", value);

			Match m = Regex.Match(value);

			if (!m.Success)
			{
				throw new ArgumentException("Input string invalid or format not supported");
			}

			string version = m.Groups["Version"].Value;

			string plate = m.Groups["Plate"].Value;
			string rack = m.Groups["Rack"].Value;

			// Both dates are set to the parse time, since the regex groups supply none.
			DateTime created = DateTime.Now;
			DateTime modified = DateTime.Now;
			
			ArrayList items = new ArrayList();

			using (TextReader r = new StringReader(m.Groups["Items"].Value))
			{
				// Items span two lines each; empty lines between them are skipped, and a missing
				// second line adds the text "\r\n" with nothing after it.
				string line1 = r.ReadLine();
				while (line1 != null)
				{
					if (line1 != "")
					{
						string line2 = r.ReadLine();
						items.Add(LgcItem.Parse(line1 + "\r\n" + line2));
					}
					line1 = r.ReadLine();
				}
			}
			LgcItem[] itemArray = new LgcItem[items.Count];
			items.CopyTo(itemArray, 0);

			return new Lgc(plate, rack, created, modified, itemArray);
		}

		/// <summary>
		/// Imports a file in the Lgc-format and creates a Lgc object from it
		/// </summary>
		/// <param name="path">File to import</param>
		public static Lgc FromFile(string path)
		{
			Tools.AssertNotNullOrEmpty("path", path);

			try
			{
				// Read as ASCII, so characters above 127 become "?" before parsing.
				using (TextReader r = new StreamReader(path, Encoding.ASCII))
				{
					return Parse(r.ReadToEnd());
				}
			}
			catch (IOException e)
			{
				throw new FileIOException(e.Message, path, e, null);
			}
			catch (Exception e)
			{
				throw new FileIOException(String.Format("Error importing the lgc document at {0}.\r\n" +
					"The document format/content is possibly unsupported or the denoted file contains no quantification result document.", path), path, e, null);
			}
		}

	}
}

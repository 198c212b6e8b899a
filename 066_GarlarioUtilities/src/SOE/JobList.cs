/*
 * A typed list of JobListItem objects that can be written out as a job list text file. Every
 * insert and replacement passes through CollectionBase hooks. When uniqueness is on, these hooks
 * reject a second item with the same labware or sample ID and position. They also keep a hashtable
 * from that combined key to the item in step with the list. ToString builds the file text from a
 * header, one formatted line per item and an end marker, and Save writes that text.
 */
using System;
using System.IO;
using System.Text;

namespace Garlario.Utilities.SOE
{
	[Serializable]
	public class JobList : System.Collections.CollectionBase
	{
		public const string JOBLIST_FORMAT = "T:%LabwareOrSampleID%;%Position%;%PlateOrientation%;%LIMSTestID%;;;" +
			";%DilutionSchemaLIMSName%;";

		/// <summary>
		/// The key is ID and position joined behind the ID's length, so "A1"+"2" and "A"+"12" differ.
		/// </summary>
		private bool _assertUniqueness;

		public JobListItem this[int index]
		{
			get {return (JobListItem)this.List[index];}
			set {this.List[index] = value;}
		}

		public JobList() : this(true) 
		{
		}

		/// <summary>
		/// Maps each Key string to the item last stored under it; entries are added even when
		/// uniqueness checking is off.
		/// </summary>
		[NonSerialized] private System.Collections.IDictionary _labwareOrSampleIDsAndPositions = new System.Collections.Hashtable();

		public JobList(bool assertUniqness)
		{
			_assertUniqueness = assertUniqness;
		}

		public int Add(JobListItem value)
		{
			return(List.Add(value));
		}

		public void AddRange(JobListItem[] value)
		{
			for (int i = 0; i < value.Length; i++)
				this.Add(value[i]);
		}

		public void AddRange(JobList value)
		{
			for (int i = 0; i < value.Count; i++)
				this.Add(value[i]);
		}

		public bool Contains(JobListItem value)
		{
			return(List.Contains(value));
		}

		public void CopyTo(JobListItem[] array, int index)
		{
			List.CopyTo(array, index);
		}

		public int IndexOf(JobListItem value)
		{
			return(List.IndexOf(value));
		}

		public void Insert(int index, JobListItem value)
		{
			List.Insert(index, value);
		}

        public JobListItemEnumerator GetEnumerator()
		{
			return new JobListItemEnumerator(this);
		}

		public void Remove(JobListItem value)
		{
			List.Remove(value);
		}

		public override string ToString()
		{
			StringBuilder joblist = new StringBuilder();

			string jobListItemFormat = JobListItem.Compile(JOBLIST_FORMAT);
			
			// For two items the result is Start;, V:1.1;, item 1, item 2 and End; on five lines;
			// with no items, an empty line stands between V:1.1; and End;.
			joblist.Append("Start;" + Environment.NewLine);
			joblist.Append("V:1.1;" + Environment.NewLine);

			String lineBreak = "";
			// lineBreak is empty for the first item only, so no blank line follows the header,
			// which already ends in a newline.
			foreach (JobListItem jli in this)
			{
				joblist.Append(lineBreak);
				joblist.Append(jli.ToString(jobListItemFormat, true));
				if (lineBreak == "")
					lineBreak = Environment.NewLine;
			}
			joblist.Append(Environment.NewLine + "End;");

			return joblist.ToString();
		}

		public void Save(string path)
		{
			// Overwrites any existing file and writes it as ASCII.
			using (TextWriter textWriter = new StreamWriter(path, false, Encoding.ASCII))
			{
				textWriter.Write(this.ToString());
				textWriter.Flush();
				textWriter.Close();
			}
		}

		private static string Key(string labwareOrSampleID, string position)
		{
			// The ID length prefix separates keys that would otherwise join to the same text: ID
			// "P" with position "10" gives "1:P10", and ID "P1" with position "0" gives "2:P10". A
			// null ID counts as length 0.
			return (labwareOrSampleID ?? "").Length + ":" + labwareOrSampleID + position;
		}

		protected void AssertUniqueness(string labwareOrSampleID, string position, JobListItem allowed)
		{
			// Throws only when the key is already held by an item other than allowed. OnSet passes
			// the item being replaced, so a slot can be overwritten by an item with the same key.
			if (_assertUniqueness && _labwareOrSampleIDsAndPositions.Contains(Key(labwareOrSampleID, position)) &&
				_labwareOrSampleIDsAndPositions[Key(labwareOrSampleID, position)] != allowed)
			{
				throw new InvalidOperationException(string.Format("Duplicate combination of plate ID/sample ID and sample position: {0}", position));
			}
		}

		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			JobListItem currentValue	= (JobListItem) oldValue;
			JobListItem newJobListItem	= (JobListItem) newValue;

			this.AssertUniqueness(newJobListItem.LabwareOrSampleID, newJobListItem.Position, currentValue);
			base.OnSet(index, oldValue, newValue);

			_labwareOrSampleIDsAndPositions[Key(newJobListItem.LabwareOrSampleID, newJobListItem.Position)] = newJobListItem;
		}
        		
		protected override void OnInsert(int index, Object value)
		{
			JobListItem newJobListItem = (JobListItem) value;

			// Runs before CollectionBase inserts the item, so a throw here leaves both the list
			// and the hashtable unchanged.
			this.AssertUniqueness(newJobListItem.LabwareOrSampleID, newJobListItem.Position, null);
			base.OnInsert(index, value);

			_labwareOrSampleIDsAndPositions[Key(newJobListItem.LabwareOrSampleID, newJobListItem.Position)] = newJobListItem;
		}
		        
		protected override void OnClear()
		{
			base.OnClear();
			_labwareOrSampleIDsAndPositions.Clear();
		}
		        
		protected override void OnRemove(int index, Object value)
		{
			base.OnRemove(index, value);
			_labwareOrSampleIDsAndPositions.Remove(Key(((JobListItem)value).LabwareOrSampleID, ((JobListItem)value).Position));
		}

		/// <summary>
		/// Wraps the CollectionBase enumerator and casts Current to JobListItem, so foreach over a
		/// JobList gets a typed loop variable.
		/// </summary>
		public class JobListItemEnumerator : System.Collections.IEnumerator
		{
			private System.Collections.IEnumerator baseEnumerator;
			private System.Collections.IEnumerable temp;
        
			public JobListItemEnumerator(JobList mappings)
			{
				this.temp = mappings;
				this.baseEnumerator = temp.GetEnumerator();
			}

			public JobListItem Current
			{
				get { return (JobListItem) (baseEnumerator.Current); }
			}

			object System.Collections.IEnumerator.Current
			{
				get { return baseEnumerator.Current; }
			}

			public bool MoveNext()
			{
				return baseEnumerator.MoveNext();
			}
        
			bool System.Collections.IEnumerator.MoveNext()
			{
				return baseEnumerator.MoveNext();
			}
        
			public void Reset()
			{
				baseEnumerator.Reset();
			}
        
			void System.Collections.IEnumerator.Reset()
			{
				baseEnumerator.Reset();
			}
		}
	}
}

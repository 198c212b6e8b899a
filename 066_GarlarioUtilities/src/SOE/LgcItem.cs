/*
 * Holds one well's sample entry and converts it to and from a two-line text record: a "W;" line
 * with the well fields and a "T;" line with the test and the dilution schema id. Setters and the
 * constructor check values through Tools assertions. ToString writes numbers and enums as
 * integers, and Parse reads them back, using Enum.Parse for the enums. Equality compares every
 * field, while hashing uses only SamplePosition.
 */
using System;
using System.Globalization;
using Garlario.Utilities.Misc;

namespace Garlario.Utilities.SOE
{
	[Serializable]
	public class LgcItem
	{
		#region member_variables
		private int _samplePosition;
		private int _relativeWellPosition;
		private SampleType _sampleType;
		private string _sampleName;
		private ErrorCodes _errorCodes;
		private int _sequenceCounter;
		private string _donorID;
		private string _test;
		private string _dilutionSchemaLimsID;

		#endregion

		public int SamplePosition
		{
			get
			{
				return this._samplePosition;
			}
			set
			{
				Tools.AssertPositive("SamplePosition", value);
				if( value != this._samplePosition )
				{
					this._samplePosition = value;
				}
			}
		}
		
		public int RelativeWellPosition
		{
			get
			{
				return this._relativeWellPosition;
			}
			set
			{
				Tools.AssertPositive("RelativeWellPosition", value);
				if( value != this._relativeWellPosition )
				{
					this._relativeWellPosition = value;
				}
			}
		}

		public SampleType SampleType
		{
			get
			{
				return this._sampleType;
			}
			set
			{
				Tools.AssertPositive("SampleType", (int) value);
				if( value != this._sampleType )
				{
					this._sampleType = value;
				}
			}
		}
		
		public string SampleName
		{
			get
			{
				return this._sampleName;
			}
			set
			{
                Tools.AssertNotNull("SampleName", value);
				if( value != this._sampleName )
				{
					this._sampleName = value;
				}
			}
		}
		
		public ErrorCodes ErrorCodes
		{
			get
			{
				return this._errorCodes;
			}
			set
			{
				Tools.AssertPositive("ErrorCodes", (int) value);
				if( value != this._errorCodes )
				{
					this._errorCodes = value;
				}
			}
		}

		public int SequenceCounter
		{
			get
			{
				return this._sequenceCounter;
			}
			set
			{
				Tools.AssertPositive("SequenceCounter", value);
				if( value != this._sequenceCounter )
				{
					this._sequenceCounter = value;
				}
			}
		}
		
		public string DonorID
		{
			get
			{
				return this._donorID;
			}
			set
			{
				Tools.AssertNotNull("DonorID", value);
				if( value != this._donorID )
				{
					this._donorID = value;
				}
			}
		}
		
		public string Test
		{
			get
			{
				return this._test;
			}
			set
			{
				Tools.AssertNotNullOrEmpty("Test", value);
				if( value != this._test )
				{
					this._test = value;
				}
			}
		}

		/// <summary>
		/// StockSolutionLimsID
		/// </summary>
		public string DilutionSchemaLimsID
		{
			get
			{
				return this._dilutionSchemaLimsID;
			}
			set
			{
				// This is the only property set without an assertion, and the constructor does not
				// check it either, so it may hold null.
				this._dilutionSchemaLimsID = value;
			}
		}

		public LgcItem(int samplePosition, int relativeWellPosition, SampleType sampleType, string sampleName, ErrorCodes errorCodes, int sequenceCounter, string donorID, string test, string dilutionSchemaLimsID)
		{
			// asserts
			Tools.AssertNotNull("sampleName", sampleName);
			Tools.AssertNotNull("donorID", donorID);
			Tools.AssertNotNullOrEmpty("test", test);
			Tools.AssertPositive("samplePosition", samplePosition);
			Tools.AssertPositive("relativeWellPosition", relativeWellPosition);
			Tools.AssertPositive("sampleType", samplePosition);
			Tools.AssertPositive("errorCodes", (int) errorCodes);
			Tools.AssertPositive("sequenceCounter", sequenceCounter);
			
			// body
			_samplePosition = samplePosition;
			_relativeWellPosition = relativeWellPosition;
			_sampleType = sampleType;
			_sampleName = sampleName;
			_errorCodes = errorCodes;
			_sequenceCounter = sequenceCounter;
			_donorID = donorID;
			_test = test;
			_dilutionSchemaLimsID = dilutionSchemaLimsID;
		}
		
		public override string ToString()
		{
			// Invariant culture keeps the number format independent of locale. Example: position
			// 1, well 2, name "S1", sequence 3, donor "D1", test "T1" and schema "X" give
			// "W;1;2;<type>;S1;<error>;3;D1\r\nT;T1;X", with both enums as integers. A null schema
			// id is written as nothing after the last semicolon.
			return string.Format(CultureInfo.InvariantCulture, 
									"W;{0};{1};{2};{3};{4};{5};{6}\r\nT;{7};{8}",
									this.SamplePosition, 
									this.RelativeWellPosition, 
									(int) this.SampleType,
									this.SampleName,
									(int) this.ErrorCodes,
									this.SequenceCounter,
									this.DonorID,
									this.Test,
									this.DilutionSchemaLimsID);
		}

		public static LgcItem Parse(string value)
		{
			// Exactly two lines are accepted once CRLF becomes LF, so a trailing line break yields
			// three lines and an exception. The leading "W" and "T" fields are not checked.
			string[] lines = value.Replace("\r\n", "\n").Split('\n');
			if(lines.Length != 2)
			{
				throw new ArgumentException(string.Format("Expected 2 line within value, but {0} occured.", lines.Length));
			}
			// A semicolon inside SampleName or DonorID changes the field count, so the record is
			// rejected.
			string[] wellFields = lines[0].Split(';');
			if(wellFields.Length != 8)
			{
				throw new ArgumentException(string.Format("Expected 8 fields within the first line, but {0} occured.", wellFields.Length));
			}
			string[] tubeFields = lines[1].Split(';');
			if(tubeFields.Length != 3)
			{
				throw new ArgumentException(string.Format("Expected 3 fields within the first line, but {0} occured.", tubeFields.Length));
			}
            string DilutionSchemaLimsIDValue = string.Empty;
            // An empty third field stays an empty string, so a null id round-trips as empty.
            if (tubeFields[2] != string.Empty)
                DilutionSchemaLimsIDValue = tubeFields[2].Trim();
            // Numeric fields and enum values are trimmed; SampleName, DonorID and Test are taken
            // as they stand. Enum.Parse accepts the integer text that ToString writes, and the
            // constructor then re-checks the values.
            return new LgcItem(
                int.Parse(wellFields[1].Trim()),
                int.Parse(wellFields[2].Trim()),
                (SampleType)System.Enum.Parse(typeof(SampleType), wellFields[3].Trim()),
                wellFields[4],
                (ErrorCodes)System.Enum.Parse(typeof(ErrorCodes), wellFields[5].Trim()),
                int.Parse(wellFields[6].Trim()),
                wellFields[7],
                tubeFields[1],
                DilutionSchemaLimsIDValue
            );
		}

		public override bool Equals(object obj)
		{
			bool result = false;
			if(!(obj is LgcItem))
			{
				// Anything that is not an LgcItem falls back to object.Equals.
				result = base.Equals(obj);
			}
			else
			{
				LgcItem cast = (LgcItem) obj;
				// Comparing hash codes first rejects items with a different SamplePosition before
				// any string comparison.
				if(this.GetHashCode().Equals(cast.GetHashCode())
					&& (this.SamplePosition.Equals(cast.SamplePosition))
					&& (this.RelativeWellPosition.Equals(cast.RelativeWellPosition))
					&& (this.SampleType == cast.SampleType)
					&& (this.SampleName.Equals(cast.SampleName))
					&& (this.ErrorCodes == cast.ErrorCodes)
					&& (this.SequenceCounter.Equals(cast.SequenceCounter))
					&& (this.DonorID.Equals(cast.DonorID))
					&& (this.Test.Equals(cast.Test))
					&& (this.DilutionSchemaLimsID.Equals(cast.DilutionSchemaLimsID)))
				{
					result = true;
				}
			}
			return result;
		}

		public override int GetHashCode()
		{
			// Items that are equal under Equals always share a hash, and items at the same
			// position collide.
			return this.SamplePosition.GetHashCode();
		}
	}
}

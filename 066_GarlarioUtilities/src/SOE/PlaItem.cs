/*
 * An LgcItem that takes only position and name from the caller. Its ToString writes a variant
 * record: the W line ends in an empty field where DonorID would be, and the T line holds "0" for
 * both the test and the schema id.
 */
using System;

namespace Garlario.Utilities.SOE
{
	public sealed class PlaItem : LgcItem
	{
		
		public PlaItem(int samplePosition, string sampleName) : base(
			samplePosition,
			0,
			SampleType.Sample,
			sampleName,
			ErrorCodes.None,
			0,
			"0",
			"0",
            "0")
		{
		}

		public override string ToString()
		{
			string resultString = 
				"W;" + this.SamplePosition.ToString() + ";"
				+ this.RelativeWellPosition.ToString() + ";"
				+ Convert.ToInt32(this.SampleType).ToString() + ";"
				+ this.SampleName + ";"
				+ Convert.ToInt32(this.ErrorCodes).ToString() + ";"
				+ this.SequenceCounter.ToString() + ";" + Environment.NewLine
				+ "T;"
				+ this.Test + ";"
                + this.DilutionSchemaLimsID;
			return resultString;
		}

	}
}

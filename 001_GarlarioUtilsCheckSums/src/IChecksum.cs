namespace Garlario.Utils.CheckSums
{
	/// <summary>
	/// common interface for checksum classes
	/// </summary>
	public interface IChecksum
	{
		// *******************************************************
		// Properties
		// *******************************************************

		string Filename { get; }


		// *******************************************************
		// Methods
		// *******************************************************

		/// <summary>Creates a valid checksum the top of a file</summary>
		/// <returns>True if successfully processed</returns>
		bool PatchFile();


		/// <summary>Verify that this checksum object matches the filename</summary>
		/// <returns>True if the checksum is correct</returns>
		bool CheckSumOk();


		/// <summary>Returns the checksum for a file as a string</summary>
		/// <returns>A string representing the checksum</returns>
		string ToString();
	}// IChecksum
}

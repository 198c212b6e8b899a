namespace Garlario.ErrorHandling.Utils.CheckSums
{
	/// <summary>
	/// A checksum is tied to one file; PatchFile writes the computed value into that file, while
	/// CheckSumOk only compares it, and both return false rather than throwing when the file is
	/// missing.
	/// </summary>
	public interface IChecksum
	{
		/// <summary>
		/// Get the filename related to this checksum instance.
		/// </summary>
		string Filename { get; }

		/// <summary>
		/// Patches the associated file by calculating the actual
		/// checksum and saving it to the file. This method will
		/// most likely be used in an installation process.
		/// </summary>
		/// <returns>true, if the file has been patched successfully;</returns>
		/// <returns>false, if the file could not be found or checksum does not match.</returns>
		bool PatchFile();

		/// <summary>
		/// Check, if the checksum is OK.
		/// </summary>
		/// <returns>true, if the checksum stored in the file matches;</returns>
		/// <returns>false, if the file could not be found or checksum does not match.</returns>
		bool CheckSumOk();

		/// <summary>Gets a string representation of the checksum.</summary>
		string ToString();
	}
}

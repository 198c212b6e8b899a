using System.IO;

namespace Garlario.Utilities.Misc
{
	/// <summary>
	/// Class which handles the (local) configuration file.
	/// NOTE: No directory (e.g. DataFiles, genComp, genDil) functionality is implemented
	/// because there are no standardised or required directories in LGC PL!
	/// </summary>
	public class Config
	{
		// attributes

		/// <summary>
		/// Configuration directory of the drivers.
		/// </summary>
		public static string DriverRootDirectory
		{
			get
			{
				// The result ends with a separator so callers can append file names directly.
				string driverPath = 
					Path.Combine(
					EvowareBroker.GetInstance().EvowareHomeDirectory,
					@"Drivers" + Path.DirectorySeparatorChar + @"Configurations" + Path.DirectorySeparatorChar);
				return driverPath;
			}
		}

		/// <summary>
		/// Root directory of the configuration files of the LGCwrapper
		/// </summary>
		public static string OwnRootDirectory
		{
			get
			{
				// Resolves the sibling Configurations folder one level above the assembly folder.
				// GetFullPath collapses the "..".
				string owPath = Tools.GetAssemblyPath(typeof(Config)) + @".." + Path.DirectorySeparatorChar + @"Configurations";
				owPath = Path.GetFullPath(owPath) + Path.DirectorySeparatorChar;
				return owPath;
			}
		}

		public Config()
		{
		}
	}
}

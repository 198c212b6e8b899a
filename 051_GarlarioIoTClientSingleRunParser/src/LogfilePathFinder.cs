/*
 * Lists the files under a folder and all its subfolders whose extension is in a given list. A
 * folder that does not exist yields an empty result.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;

namespace Garlario.IoT.Client.SingleRunParser
{
	internal static class LogfilePathFinder
	{
		public static IEnumerable<string> GetLogFilePaths(string logfilePath, string[] extensions)
		{
			if (!Directory.Exists(logfilePath))
			{
				return Enumerable.Empty<string>();
			}
			// Extensions are matched case-sensitively and include the dot, as in ".xml".
			return from path in Directory.EnumerateFiles(logfilePath, "*.*", SearchOption.AllDirectories)
				   select new { Extension = Path.GetExtension(path), Path = path } into entry
				   where extensions.Contains(entry.Extension)
				   select entry.Path;
		}
	}
}

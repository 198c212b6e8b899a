/*
 * Pairs a log file path with the timestamp parsed from its name, for sorting.
 */
using System;

namespace Garlario.IoT.Client.SingleRunParser
{
	internal class LogFile
	{
		public string? Path { get; set; }

		public DateTime? Timestamp { get; set; }
	}
}

/*
 * Appends log lines to separate parser and WCF connection files in a folder under common
 * application data. Both public methods go through Write, which builds the folder path and creates
 * the folder, if missing, on every call.
 */
using System;
using System.IO;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Common.AdditionalLogWriter
{
    public class AdditionalLogWriter : IAdditionalLogWriter
    {
        #region IAdditionalLogWriter members

        public void WriteParserLog(string logEntry)
        {
            Write("Parser.txt", logEntry);
        }

        public void WriteWcfLog(string message)
        {
            Write("WcfConnection.txt", message);
        }

        #endregion

        #region private functions

        private void Write(string fileName, string logEntry)
        {
            var logFolder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client"), "AdditionalLog");

            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }
            // AppendText creates the file if it is absent and otherwise adds to its end, so each
            // entry becomes a new line after the earlier ones.
            using (StreamWriter sw = File.AppendText(Path.Combine(logFolder, fileName)))
            {
                sw.WriteLine(logEntry);
                sw.Close();
            }
        }

        #endregion
    }
}

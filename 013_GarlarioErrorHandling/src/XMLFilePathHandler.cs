using System.Configuration;
using System.IO;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// Folders of the content, customized content and history XML files. Each can be set in the
    /// appSettings (GarlarioXMLPath, CustomXMLPath, HistoryXMLPath); the default is
    /// <see cref="Constants.XML_FILE_DEFAULT_PATH"/>.
    /// </summary>
    internal static class XMLFilePathHandler
    {
        public static string GarlarioXMLPath
        {
            get { return GetPath("GarlarioXMLPath"); }
        }

        public static string CustomXMLPath
        {
            get { return GetPath("CustomXMLPath"); }
        }

        public static string HistoryXMLPath
        {
            get { return GetPath("HistoryXMLPath"); }
        }

        /// <summary>
        /// Throws when the configured value is not a valid path.
        /// </summary>
        private static string GetPath(string settingName)
        {
            string path = ConfigurationManager.AppSettings[settingName];
            if (string.IsNullOrEmpty(path))
            {
                path = Constants.XML_FILE_DEFAULT_PATH;
            }
            return Path.GetFullPath(path);
        }
    }
}

namespace Garlario.IoT.Client.ConfigurationTool.DataHarvester
{
    /// <summary>
    /// Names of the settings and status values. The status values are shown under these names,
    /// so LAST_PARSE is the stored key "last_parse" with the underscore replaced.
    /// </summary>
    internal static class ParameterNames
    {
        public const string PARSE_INTERVAL = "parse interval";
        public const string PROXY_ADDRESS = "proxy address";
        public const string PROXY_PORT = "proxy port";
        public const string PROXY_USERNAME = "proxy username";
        public const string PROXY_PASSWORD = "proxy password";
        public const string CONNECTION_TIMEOUT = "connection timeout";
        public const string LOGFILE_PATH = "logfile path";
        public const string SERIAL_NUMBER = "serial number";
        public const string ALIAS = "alias";
        public const string LOCATION = "location";
        public const string WEBCAM = "webcam";
        public const string LAST_PARSE = "last parse";
        public const string NEXT_PARSE = "next parse";
    }
}

using System;

namespace Garlario.LoggerWrapper
{
    /// <summary>
    /// Holds basic channel properties that do not depend on the logging system 
    /// References as parameters
    /// </summary>
    public class ChannelConfig
    {
        private string _channelName;
     
        /// <summary>
        /// Holds seperate log level for this channel
        /// </summary>
        private Log.SeverityLevel _logLevel = Log.SeverityLevel.Info;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelConfig"/> class.
        /// </summary>
        public ChannelConfig()
        {
            // Initialize LogLevel to same as Log level
            _logLevel = Log.LogLevel;
        }

        /// <summary>
        /// Gets or sets the log level for this channel.
        /// </summary>
        /// <value>The log level.</value>
        public Log.SeverityLevel LogLevel
        {
            get { return _logLevel; }
            set { _logLevel = value; }
        }

        /// <summary>
        /// Gets or sets the name of the channel.
        /// The default logging system might add
        /// something to the provided strings
        /// </summary>
        /// <value>The name of the channel.</value>
        public string ChannelName
        {
            get { return _channelName; }
            // Prefixes "Garlario/" unless it is already there, so "Motor" becomes "Garlario/Motor" and
            // assigning the result again leaves it unchanged. A null value throws.
            set
            {
                string result = value;
                if (!result.StartsWith("Garlario/"))
                {
                    result = "Garlario/" + result;
                }
                _channelName = result;
            }
        }
    }
}

/*
 * Reads Windows version values from the local machine registry and enqueues them for the IoT hub.
 * SendOsDataToIoTHub builds one string from the major version number and the edition, then reads
 * the display version. Each read goes through SearchValueInRegistry, which opens Software, then
 * Microsoft\Windows NT\CurrentVersion, and throws RegistryValueMissingException when the value
 * name is not there. SendOsDataToIoTHub catches that exception, so if any one value is missing
 * nothing is sent and the failure is only logged.
 */
using System;
using System.Globalization;
using System.Linq;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    /// <summary>
    /// Collects the Windows edition and display version from the registry and queues them once per
    /// call as an OsData message.
    /// </summary>
    internal class OperatingSystemDataSender : IOperatingSystemDataSender
    {
        private readonly IIoTHub _iotHub;
        private readonly ILoggingChannel _loggingChannel;
        private readonly IRegistryWrapper _registryWrapper;

        /// <summary>
        /// Internal constructor, so the DI module registers this class with an explicit factory.
        /// </summary>
        internal OperatingSystemDataSender(IIoTHub iotHub, ILoggingChannelFactory loggingChannelFactory, IRegistryWrapper registryWrapper)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(OperatingSystemDataSender));
            _iotHub = iotHub;
            _registryWrapper = registryWrapper;
        }

        public void SendOsDataToIoTHub()
        {
            // Declared before the try so both are in scope afterwards; the catch returns, so past
            // it both always hold values.
            string osData, buildVersion;
            
            try
            {
                osData = SearchInRegistryForOsData();
                buildVersion = SearchInRegistryForBuildVersion();
            }
            catch (RegistryValueMissingException exc)
            {
                _loggingChannel.LogException(() => "Collecting data failed, message for IoTHub not enqueued", exc);
                return;
            }

            // The anonymous object's property names, OsData and BuildVersion, are what the hub
            // serializes as the message fields.
            var data = new { OsData = osData, BuildVersion = buildVersion };

            _iotHub.EnqueueMessageToSend(data, MessageType.OsData);
            _loggingChannel.Log(()=> "Enqueue message successful", Severity.Debug);
        }

        private string SearchInRegistryForOsData()
        {
            var releaseValue = SearchValueInRegistry("CurrentMajorVersionNumber");
            var editionValue = SearchValueInRegistry("CompositionEditionID");

            // For example, a major version of 10 and an edition of Enterprise give "Windows 10
            // Enterprise".
            string fullOsData = "Windows " + releaseValue + " " + editionValue;
            _loggingChannel.Log(() => "Current operating system: " + fullOsData, Severity.Debug);

            return fullOsData;
        }

        private string SearchInRegistryForBuildVersion()
        {
            var buildVersion = SearchValueInRegistry("DisplayVersion");
            _loggingChannel.Log(() => "Current build version: " + buildVersion, Severity.Debug);

            return buildVersion;
        }

        private string SearchValueInRegistry(string value)
        {
            // Each lookup opens and disposes its own keys, so three separate reads are made per
            // send.
            using (var software = _registryWrapper.LocalMachine().OpenSubKey(@"Software"))
            {
                using (var microsoft = software?.OpenSubKey(@"Microsoft\Windows NT\CurrentVersion"))
                {
                    // InvariantCulture comparison is case-sensitive, so only a value name spelled
                    // exactly as requested matches. A null key from either OpenSubKey leaves
                    // valueName null.
                    var valueName = microsoft?.GetValueNames().FirstOrDefault(x =>
                        x.Equals(value, StringComparison.InvariantCulture));

                    if (valueName != null)
                    {
                        // A DWORD value such as the integer 10 becomes "10"; string values pass
                        // through unchanged.
                        return Convert.ToString(microsoft.GetValue(valueName), CultureInfo.InvariantCulture);
                    }

                    var errorMessage = "Could not find " + value + " in registry";
                    _loggingChannel.Log(() => errorMessage, Severity.Error);
                    // Thrown rather than returning null so the caller can drop the whole message.
                    throw new RegistryValueMissingException(errorMessage);
                }
            }
        }
    }
}

/*
 * Sends hardware, software, QC and operating-system data once while the module is being
 * constructed, then repeats the same sequence every day from a timer. Both the first run and each
 * timer run go through Send, sharing the logging channel and the hardware sender list built in the
 * constructor.
 */
namespace Garlario.IoT.Client.ConfigurationManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using Garlario.IoT.Client.Common.Contracts;
    using Garlario.IoT.Client.ConfigurationManagement.Contracts;
    using Garlario.IoT.Client.ConfigurationManagement.QcData;
    using Garlario.MAP.Contracts.Services.Logging;

    /// <summary>
    /// Main module implementation
    /// </summary>
    public class ConfigurationManagementModule : IClientModule, IDisposable
    {
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationManagementModule"/> class.
        /// </summary>
        public ConfigurationManagementModule(
            ILoggingChannelFactory loggingChannelFactory,
            IConfigurationSoftwareSender softwareSender,
            IEnumerable<IConfigurationHardwareSender> hardwareSenders,
            IQcDataService qcDataService,
            IOperatingSystemDataSender operatingSystemDataSender)
        {
            // Created first because Send logs through this channel.
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ConfigurationManagementModule));
            _loggingChannel.Log(() => $"ConfigurationManagementModule called");

            // Materialized once so the first run and every timer run walk the same list without
            // enumerating the injected sequence again.
            var senders = hardwareSenders.ToList();
            // Runs synchronously, so any exception thrown by a sender leaves the constructor
            // before the timer is started.
            Send(softwareSender, senders, qcDataService, operatingSystemDataSender);

            // The interval is one day, 86,400,000 milliseconds.
            var timer = new Timer(TimeSpan.FromDays(1).TotalMilliseconds);
            // The timer raises Elapsed on a thread-pool thread, so these later runs happen away
            // from the constructing thread.
            timer.Elapsed += (sender, args) => Send(softwareSender, senders, qcDataService, operatingSystemDataSender);
            timer.Start();
            _loggingChannel.Log(() => $"ConfigurationManagementModule finished");
        }

        /// <summary>
        /// Each call is logged only after it returns, so a throw skips the remaining steps of that
        /// run.
        /// </summary>
        private void Send(
            IConfigurationSoftwareSender softwareSender,
            List<IConfigurationHardwareSender> hardwareSenders,
            IQcDataService qcDataService,
            IOperatingSystemDataSender operatingSystemDataSender)
        {
            foreach (var sender in hardwareSenders)
            {
                sender.Send();
                // The sender's string form is joined directly to the text with no separator.
                _loggingChannel.Log(() => sender + "Hardware info send successfully.");
            }

            softwareSender.Send();
            _loggingChannel.Log(() => "Software info send successfully.");

            qcDataService.Send();
            _loggingChannel.Log(() => "QcData info send successfully.");

            operatingSystemDataSender.SendOsDataToIoTHub();
            _loggingChannel.Log(() => "OsData info send successfully.");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Has no body here, so disposing releases nothing; derived classes can override it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

/*
 * Gathers the D300 software packages from the finder and wraps them with the repository's
 * instrument id. It queues that record to the IoT hub as a software message, then stores the
 * packages and the record in the repository and saves. No state is kept between calls except
 * through the repository.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.D300
{
    using System.Collections.Generic;
    using System.Linq;
    using Garlario.IoT.Client.CloudConnection.Contracts;
    using Garlario.IoT.Client.ConfigurationManagement.Contracts;
    using Garlario.IoT.Client.ConfigurationManagement.Contracts.Models;
    using Garlario.MAP.Contracts.Services.Logging;
    using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

    /// <summary>
    /// Provides mechanism to send software configurations to the cloud.
    /// </summary>
    public class SoftwareSender : IConfigurationSoftwareSender
    {
        private readonly IConfigurationManagementRepository _repository;
        private readonly ILoggingChannel _loggingChannel;
        private readonly ISoftwareFinder _softwareFinder;
        private readonly IIoTHub _ioTHub;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareSender"/> class.
        /// </summary>
        public SoftwareSender(
            IConfigurationManagementRepository repository,
            ILoggingChannelFactory loggingChannelFactory,
            ISoftwareFinder softwareFinder,
            IIoTHub ioTHub)
        {
            _repository = repository;
            _softwareFinder = softwareFinder;
            _ioTHub = ioTHub;
            // The channel is created here but no shown method writes to it.
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SoftwareSender));
        }

        /// <inheritdoc />
        public void Send()
        {
            // Starts empty so that a null or empty finder result still gives an empty list, not
            // null, in both the message and the repository.
            var packages = new List<ISoftwarePackage>();
            var softwarePackages = _softwareFinder.Get(PlatformType.D300);

            if (softwarePackages != null && softwarePackages.Any())
            {
                packages.AddRange(softwarePackages);
            }

            var sendSoftwareVersion = new SoftwareInfo
            {
                InstrumentId = _repository.InstrumentId,
                SoftwarePackages = packages,
            };

            // The same list instance is queued here and assigned to the repository below.
            _ioTHub.EnqueueMessageToSend(sendSoftwareVersion, MessageType.Software);
            _repository.Data = packages;
            _repository.SoftwareInfo = sendSoftwareVersion;
            // Persists the Data and SoftwareInfo values set on the two lines above.
            _repository.SaveChanges();
        }
    }
}

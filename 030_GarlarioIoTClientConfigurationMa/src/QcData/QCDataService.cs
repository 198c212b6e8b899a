/*
 * Sends QC data files found by the repository to the IoT hub and archives each one. Send gets the
 * file list and creates the archive folder only when at least one file exists. For each file it
 * reads the full text, enqueues it as a QcData message, and moves the file to the archive. If an
 * archive file with the same name already exists, the new one gets a short random prefix. A
 * failure on one file is logged and the loop goes on, so that file stays in its source folder and
 * is listed again by a later Send.
 */
using System;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

namespace Garlario.IoT.Client.ConfigurationManagement.QcData
{
    public class QcDataService : IQcDataService
    {
        #region Fields

        /// <summary>
        /// Number of leading GUID characters used as the prefix; a GUID starting "3f2a9c1e" turns
        /// StatisticInfo.xml into "3f2a9-StatisticInfo.xml".
        /// </summary>
        private const int ARCHIVE_FILE_NAME_GUID_LENGTH = 5;
        private readonly IQcDataRepository _dataRepository;
        private readonly IIoTHub _ioTHub;
        private readonly ILoggingChannel _loggingChannel;

        #endregion

        public QcDataService(IQcDataRepository dataRepository, ILoggingChannelFactory loggingChannelFactory,
            IIoTHub ioTHub)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(QcDataService));

            _dataRepository = dataRepository;
            _ioTHub = ioTHub;
        }


        public void Send()
        {
            var dataRepositoryFiles = _dataRepository.GetFiles();

            // No folder is created when there is nothing to archive.
            if (dataRepositoryFiles.Any() && !Directory.Exists(_dataRepository.Data.ArchivePath))
            {
                Directory.CreateDirectory(_dataRepository.Data.ArchivePath);
            }

            foreach (var dataRepositoryFile in dataRepositoryFiles)
            {
                var archiveFilePath = Path.Combine(_dataRepository.Data.ArchivePath, dataRepositoryFile.Name);
                if (File.Exists(archiveFilePath))
                {
                    archiveFilePath = Path.Combine(_dataRepository.Data.ArchivePath,
                        Guid.NewGuid().ToString().Substring(0, ARCHIVE_FILE_NAME_GUID_LENGTH) + "-" +
                        dataRepositoryFile.Name);
                }

                try
                {
                    // Reading before enqueueing means an unreadable file is never sent.
                    var data = File.ReadAllText(dataRepositoryFile.FullName);

                    _ioTHub.EnqueueMessageToSend(data, MessageType.QcData);
                    
                    _loggingChannel.Log(() => "QC Data Sent : " + dataRepositoryFile.Name);
                    // The move comes after the enqueue, so a file reaches the archive only once
                    // its content was handed to the hub.
                    File.Move(dataRepositoryFile.FullName, archiveFilePath);
                }
                catch (Exception e)
                {
                    // Also catches read and enqueue failures, not only move failures, despite the
                    // message text.
                    _loggingChannel.LogException(() => "Cannot move " + dataRepositoryFile.FullName + " to " + archiveFilePath, e);
                }
            }
        }
    }
}

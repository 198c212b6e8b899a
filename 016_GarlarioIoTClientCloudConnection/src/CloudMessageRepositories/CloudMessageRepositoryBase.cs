/*
 * Puts a zipped, queue-backed store behind ICloudMessageRepository and adds a reset that wipes the
 * store and seeds it with a reset notice. The constructor builds the store under the common
 * application-data folder, and the queue members then pass straight through to it. ResetRepository
 * deletes the store first, then writes a JSON notice built from the configured instrument id back
 * into its cache.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

namespace Garlario.IoT.Client.CloudConnection.IoTHub.CloudMessageRepositories;

[ExcludeFromCodeCoverage]
public class CloudMessageRepositoryBase<T,TT> : ICloudMessageRepository
{
    /// <summary>
    /// Created only when the constructor gets a non-null factory, and every member below calls it,
    /// so a factory is required.
    /// </summary>
    private readonly IZippedRepository _zippedRepository;
    private readonly ILoggingChannel _loggingChannel;
    private readonly IConfigurationManagementRepository _configurationManagementRepository;
    private const int MAX_ALLOWED_COMPRESSION_RATIO = 157;  
    private const int MAX_ALLOWED_ARCHIVE_ENTRIES = 1000;
    protected CloudMessageRepositoryBase(IZippedRepositoryFactory? factory, ILoggingChannelFactory loggingChannelFactory, IConfigurationManagementRepository configurationManagementRepository)
    {
        // TT, the concrete class, names the log channel, while T, the interface, names the store.
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(TT));
        _configurationManagementRepository = configurationManagementRepository;
        if (factory is not null)
        {
            // The last folder is T's name, so the outbox store ends in a folder named
            // ICloudMessageOutBoxRepository and each repository type gets its own directory.
            _zippedRepository = factory.CreateZippedRepository<T>(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Garlario",
                    "DataStore",
                    "IoT-Client",
                    "IoT.Client.CloudConnection.Contracts",
                    typeof(T).Name), MAX_ALLOWED_COMPRESSION_RATIO, MAX_ALLOWED_ARCHIVE_ENTRIES);
            _loggingChannel.Log(() => $"Successfully created zipped repository for {typeof(T).Name}");
        }
    }

    /// <summary>
    /// The runtime class name, for example LiveDataCloudMessageRepository, used only in the reset
    /// log lines.
    /// </summary>
    private string CurrentObjectName => GetType().Name;

    public ConcurrentQueue<string> Data => _zippedRepository.Data;

    public ConcurrentQueue<string> ArchiveData => _zippedRepository.ArchiveData;

    internal string RepositoryRootFolder
    {
        get => _zippedRepository.RepositoryRootFolder;
        set => _zippedRepository.RepositoryRootFolder = value;
    }

    public void EnqueueSave(string messageToEnqueue)
    {
        _zippedRepository.EnqueueSave(messageToEnqueue);
    }

    public void DequeueSave()
    {
        _zippedRepository.DequeueSave();
    }

    public ConcurrentQueue<string> GetNextArchiveData()
    {
       return _zippedRepository.GetNextArchiveData();
    }

    /// <summary>
    /// Returns false instead of throwing when either step fails. If the delete succeeds and the
    /// notice fails, the store stays deleted without a notice.
    /// </summary>
    public bool ResetRepository()
    {
        try
        {
            _zippedRepository.DeleteRepository();
            CreateResetMessage();
            _loggingChannel.Log(() => $"Repository {CurrentObjectName} is resetted!");
            return true;
        }
        catch
        {
            _loggingChannel.Log(() => $"Repository {CurrentObjectName} is could not be resetted!");
            return false;
        }
    }
    private void CreateResetMessage()
    {
        // One UTC instant serves as both the payload timestamp and the send time.
        var utcTime = DateTime.Now.ToUniversalTime();
        var payload = new { ResetTimeStamp = utcTime };
        var instrumentId = _configurationManagementRepository.InstrumentId;

        // MessageType is written as the enum name ResetToCloud. InstrumentId is formatted as
        // Type-SerialNumber.Size, so type X, serial 42 and size 7 give X-42.7.
        var message = JsonConvert.SerializeObject(new Message
        {
            MessageType = MessageType.ResetToCloud.ToString(),
            Payload = payload,
            SendTime = utcTime,
            Version = 1,
            InstrumentId = $"{instrumentId.Type}-{instrumentId.SerialNumber}.{instrumentId.Size}"
        });

        _zippedRepository.ResetWithNewValueInCache(message);
        
    }
}

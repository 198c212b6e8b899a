/*
 * Stores remote deployment messages, reports the packages they form, and runs a background polling
 * loop that downloads, validates and installs the packages whose installation was requested. The
 * constructor subscribes to two events of the IoT client: a feature toggle saves the active flag
 * and starts or stops the loop, and an install trigger marks the matching stored message as
 * requested. Every 500 ms the loop collects each requested message together with its dependency
 * messages, validates the whole set before download, then handles the set one message at a time
 * and stops at the first failed step. For status reports, each persisted batch is grouped into
 * dependency trees by upgrade code, and one status is sent per root. Disposal cancels the loop and
 * waits up to 30 seconds before disposing the handlers.
 */
using InterProcessCommunicator.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Factorys;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Repositories;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators;
using Garlario.IoT.Client.IC.RemoteDeployment;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    /// <summary>
    /// RemoteDeploymentModule that is used by <see cref="CloudConnectionService"/> to process Messages. 
    /// implements the methods defined in the <see cref="ICloudModule"/> interface.
    /// </summary>
    internal class RemoteDeploymentModule : ICloudModule, IDisposable
    {
        /// <summary>
        /// This delay dictates how often the task looks for pending messages.
        /// </summary>
        private const int CHECK_FOR_PENDING_MESSAGES_DELAY = 500;

        private readonly ICloudMessageDataStore _cloudMessageDataStore;
        private readonly IDownloadedMessageHandler _downloadedMessageHandler;
        private readonly IPendingMessageHandler _pendingMessageHandler;
        private readonly IRemoteDeploymentClientForIoT _remoteDeploymentClientForIoT;
        private readonly ICloudModuleSettingsRepository _cloudModuleSettingsRepository;
        private readonly IModuleMessageHandler _moduleMessageHandler;
        
        private readonly ILoggingChannel _loggingChannel;
        
        /// <summary>
        /// Task of the polling loop. It stays null until the first start, and the stop path only
        /// acts once it has been set.
        /// </summary>
        private Task _downloadAndInstallTask;
        private bool _alreadyDisposed;
        /// <summary>
        /// Guards against starting a second loop while one is running. Only the stop branch clears
        /// it.
        /// </summary>
        private bool _downloadAndInstallationTaskStarted;
        /// <summary>
        /// A new source is created on each start, so a loop that was cancelled before cannot be
        /// resumed, only replaced.
        /// </summary>
        private CancellationTokenSource? _downloadedAndInstallTaskCancellationTokenSource;

        /// <summary>
        /// Initialize the <see cref="RemoteDeploymentModule"/> with the Constructor instead of Dependency injections.
        /// </summary>
        /// <param name="cloudMessageDataStore"> To interact with the datastore and retrieve persisted messages for remote deployment. </param>
        /// <param name="downloadedMessageHandler"> To process appropriately based on the type of message. </param>
        /// <param name="pendingMessageHandler"> To process appropriately based on the type of message. </param>
        /// <param name="remoteDeploymentClientForIoT"> To communicate with UIF and send package status. </param>
        /// <param name="loggingChannelFactory"> for logging purposes. </param>
        /// <param name="cloudModuleSettingsRepository"> For Acessing the remote deployment module active status. </param>
        /// <param name="moduleMessageHandler"> To validate the messages based on type of message. </param>
        public RemoteDeploymentModule(ICloudMessageDataStore cloudMessageDataStore, IDownloadedMessageHandler downloadedMessageHandler, IPendingMessageHandler pendingMessageHandler, IRemoteDeploymentClientForIoT remoteDeploymentClientForIoT, ILoggingChannelFactory loggingChannelFactory, ICloudModuleSettingsRepository cloudModuleSettingsRepository, IModuleMessageHandler moduleMessageHandler)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(RemoteDeploymentModule));
            _cloudMessageDataStore = cloudMessageDataStore;
            _downloadedMessageHandler = downloadedMessageHandler;
            _pendingMessageHandler = pendingMessageHandler;
            _remoteDeploymentClientForIoT = remoteDeploymentClientForIoT;
            _cloudModuleSettingsRepository = cloudModuleSettingsRepository;
            _moduleMessageHandler = moduleMessageHandler;

            // Runs once per construction, before any event handler is subscribed and before the
            // loop can start.
            _moduleMessageHandler.CleanUp();

            // Handlers are attached before the loop starts, so toggles and install triggers can
            // arrive while it runs.
            _remoteDeploymentClientForIoT.RemoteDeploymentFeatureToggled += OnRemoteDeploymentFeatureToggled;
            _remoteDeploymentClientForIoT.PackageInstallTriggered += RemoteDeploymentClientOnPackageInstallTriggered;
            // The initial running state comes from the persisted active flag.
            StartStopDownloadAndInstallationTask(_cloudModuleSettingsRepository.Data.RemoteDeploymentModuleIsActive);
        }
        /// <summary>
        /// Gets the name of the Module.
        /// </summary>
        public string NameOfModule => "RemoteDeploymentModule";
        
        /// <summary>
        /// Start and Stop the download and installation task.
        /// </summary>
        /// <param name="startTask"></param>
        internal void StartStopDownloadAndInstallationTask(bool startTask)
        {
            // Calling this again with true while the loop is running does nothing.
            if (startTask && !_downloadAndInstallationTaskStarted)
            {
                _downloadAndInstallationTaskStarted = true;
                _downloadedAndInstallTaskCancellationTokenSource = new CancellationTokenSource();
                _downloadAndInstallTask = StartDownloadAndInstallationTaskAsync(_downloadedAndInstallTaskCancellationTokenSource.Token);
            }

            // Stopping is keyed on the task having been created, not on the started flag.
            if (!startTask && _downloadAndInstallTask != null)
            {
                CancelDownloadAndInstallationTask();
                // Clearing the flag lets a later true call start a fresh loop with a new token
                // source.
                _downloadAndInstallationTaskStarted = false;
            }
        }

        /// <summary>
        /// Specifies whether this <see cref="ICloudModule"/> should be used.
        /// </summary>
        public bool ModuleIsActive => _cloudModuleSettingsRepository.Data.RemoteDeploymentModuleIsActive;

        /// <summary>
        /// Called if one or more messages need to be persisted in the database for this <see cref="ICloudModule"/>.
        /// </summary>
        /// <param name="messages"> Messages to persist. </param>
        /// <returns> True, if the messages could be persisted, otherwise false. </returns>
        public bool PersistMessages(IEnumerable<InternalMessage> messages)
        {

            // A null or empty input counts as success, and no package status is sent.
            if (messages == null || !messages.Any())
            {
                _loggingChannel.Log(() => "No messages to persist.");
                return true;
            }
            var messagesList = messages.ToList();
            foreach (var internalMessage in messagesList)
            {
                // Acts as an upsert: the message is updated if possible and added only when the
                // update fails. The outcome is logged, and the method's return value does not
                // depend on it.
                bool result = _cloudMessageDataStore.UpdateMessageIfPossible(internalMessage, typeof(ICloudModule));
                if (!result) result = _cloudMessageDataStore.AddMessageToDataStore(internalMessage, typeof(ICloudModule));
                _loggingChannel.Log(() => $"Persist message {internalMessage.Payload.ResourceId} successful = {result}");
            }

            // Roots are searched only within this batch, not within the whole store.
            var rootMessagesOfTreeStructureForNodde = SearchForRootNodes(messagesList);
            foreach (var rootMessage in rootMessagesOfTreeStructureForNodde)
            {
                // Each root gets one package in the Available status, built from the root and the
                // same batch.
                var remoteDeploymentPackage = RemoteDeploymentPackageFactory.CreateInstance(rootMessage, messagesList, PackageStatusFactory.CreateAvailablePackageStatusInstance());
                _remoteDeploymentClientForIoT.SendPackageStatusChanged(remoteDeploymentPackage);
            }
            return true;
        }

        /// <summary>
        /// Called before messages are persisted if several modules are handling messages of different types.
        /// </summary>
        /// <param name="messages"> Messages to pre-process. </param>
        /// <returns> The messages that the <see cref="RemoteDeploymentModule"/> processed. </returns>
        public IEnumerable<InternalMessage> Validate(IEnumerable<InternalMessage> messages)
        {
            // A null input yields an empty result instead of an exception.
            if(messages == null)
            {
                return new List<InternalMessage>();
            }

            var internalMessages = messages.ToList();

            // Only the remote deployment messages of the batch go to validation; the validators
            // read their manifest and deployment payload.
            var cdsPackageReportMessages = internalMessages.ToList()
                .Where(x => x.MessageType == MessageType.DeviceRemoteDeployment.ToString() || x.MessageType == MessageType.RemoteDeployment.ToString()).ToList();

            // If no remote deployment messages are present, the handler is not called at all.
            if (!cdsPackageReportMessages.Any())
            {
                return new List<InternalMessage>();
            }
            // Only messages returned by the handler come back; messages of other types are never
            // part of the result.
            return _moduleMessageHandler.ExecuteValidationAndCleanup(cdsPackageReportMessages, ValidationTime.PRE_DOWNLOAD);
        }

        /// <summary>
        /// Gets the messages of the remote deployment module from the data store.
        /// </summary>
        public IList<InternalMessage> GetMessagesForModule =>_cloudMessageDataStore.GetMessagesFromDataStore(typeof(ICloudModule));

        /// <summary>
        /// Finds the first stored message whose ResourceId equals the package id, compared
        /// case-insensitively with the invariant culture. An unknown id is ignored.
        /// </summary>
        private void RemoteDeploymentClientOnPackageInstallTriggered(object sender, TriggerPackageInstallEventArgs e)
        {
            var internalmessage = _cloudMessageDataStore.GetMessagesFromDataStore(typeof(ICloudModule)).FirstOrDefault(x => x.Payload.ResourceId.Equals(e.Package.PackageId, StringComparison.InvariantCultureIgnoreCase));

            if (internalmessage != null)
            {
                // This status change is what the polling loop picks up on its next cycle.
                internalmessage.MessageStatus = InternalMessageStatus.DownloadAndInstallationStartWasRequested;
                _cloudMessageDataStore.UpdateMessageIfPossible(internalmessage, typeof(ICloudModule));
            }
        }

        /// <summary>
        /// Runs the loop on the thread pool. Waiting on the token's wait handle returns at once
        /// when cancellation is requested, so stopping does not wait out the 500 ms delay, only the
        /// current check.
        /// </summary>
        private async Task StartDownloadAndInstallationTaskAsync(CancellationToken cancellationToken)
        {
            _loggingChannel.Log(() => "Start observing for message to download and installation");
            await Task.Run(() =>
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    CheckAndHandlePendingMessages();
                    cancellationToken.WaitHandle.WaitOne(CHECK_FOR_PENDING_MESSAGES_DELAY);
                }
            });
        }

        private void CheckAndHandlePendingMessages()
        {
            // Each cycle rereads every stored message of this module, and that list also serves
            // for resolving dependencies.
            var pendingMessages = _cloudMessageDataStore.GetMessagesFromDataStore(typeof(ICloudModule));
            if(pendingMessages == null)
            {
                return;
            }
            // Only messages whose installation was requested are handled. Other messages act only
            // as dependency candidates.
            List<InternalMessage> acceptedMessagesList = pendingMessages.Where(x => x.MessageStatus.Equals(InternalMessageStatus.DownloadAndInstallationStartWasRequested)).ToList();
            if (!acceptedMessagesList.Any()) { return; }

            foreach (var internalMessage in acceptedMessagesList)
            {
                // The set holds the requested message and its transitive dependencies, with the
                // dependencies placed first.
                var allInclusiveDependencies = GetCurrentAndChildrenMessages(internalMessage, pendingMessages);
                //Executing validations using the pre-download validator owner DownloadAndInstallationTask.
                if (_moduleMessageHandler.ExecuteValidationAndCleanup(allInclusiveDependencies.ToList(), ValidationTime.PRE_DOWNLOAD).Count() == allInclusiveDependencies.Count())
                {
                    // Runs only when validation kept every message of the set. For example, with
                    // three messages and two returned, nothing is downloaded.
                    DownloadAndInstallMessages(allInclusiveDependencies);
                }
            }
        }

        private void DownloadAndInstallMessages(IReadOnlyList<InternalMessage> allInclusiveDependencies)
        {
            // Goes through the set in order, so dependencies are handled before the packages that
            // need them. Any failed step breaks the loop, and the remaining messages are left
            // untouched.
            for (var index = 0; index < allInclusiveDependencies.Count; index++)
            {
                var currentInternalMessage = allInclusiveDependencies[index];
                if (!_pendingMessageHandler.DownloadAndUnzip(currentInternalMessage))
                {
                    break;
                }
                // The post-download check runs after unzipping and before installing, one message
                // at a time.
                if(_moduleMessageHandler.ExecuteValidationAndCleanup(new List<InternalMessage> { currentInternalMessage }, ValidationTime.POST_DOWNLOAD).Count() != 1)
                {
                    break;
                }
                if (!_downloadedMessageHandler.InstallMessage(currentInternalMessage)) 
                {
                    break;
                }
            }
        }

        private IReadOnlyList<InternalMessage> GetCurrentAndChildrenMessages(InternalMessage internalMessage, List<InternalMessage> allInternalMessages)
        {
            // Removes duplicates, as judged by InternalMessage's equality. A shared dependency, or
            // the extra copy added during recursion, would otherwise be handled twice.
            return GetInternalMessagesForPackage(internalMessage, allInternalMessages).Distinct().ToList().AsReadOnly();
        }

        /// <summary>
        /// Builds the set depth first: each dependency's own subtree comes before that dependency,
        /// and the current message comes last. For example, if A depends on B and B depends on C,
        /// the result is C, B, B, A, which the Distinct call reduces to C, B, A.
        /// </summary>
        private IEnumerable<InternalMessage> GetInternalMessagesForPackage(InternalMessage currentInternalMessage, List<InternalMessage> allMessages)
        {
            var allDependenciesForCurrentPackage = new List<InternalMessage>();
            foreach (var dependency in currentInternalMessage.Payload.Manifest.Dependencies ?? Enumerable.Empty<Dependency>())
            {
                allDependenciesForCurrentPackage.AddRange(GetListOfAllChildren(allMessages, dependency));
            }
            allDependenciesForCurrentPackage.Add(currentInternalMessage);
            return allDependenciesForCurrentPackage.Distinct();
        }
        private IEnumerable<InternalMessage> GetListOfAllChildren(List<InternalMessage> allMessages, Dependency dependency)
        {
            var messages = new List<InternalMessage>();
            // A dependency is matched by upgrade code, ignoring case under the current culture,
            // and only the first match is used. A dependency with no stored message contributes
            // nothing.
            var childMessage = allMessages.FirstOrDefault(x => x.Payload.Manifest.UpgradeCode.Equals(dependency.UpgradeCode, StringComparison.CurrentCultureIgnoreCase));
            if (childMessage != null)
            {
                // Recursion happens only for a child that has dependencies. Because the recursive
                // call also adds the child, that child appears twice in the list.
                if (childMessage.Payload.Manifest.Dependencies != null && childMessage.Payload.Manifest.Dependencies.Any())
                {
                    messages.AddRange(GetInternalMessagesForPackage(childMessage, allMessages));
                }
                messages.Add(childMessage);
            }
            return messages;
        }
        private void OnRemoteDeploymentFeatureToggled(object sender, ToggleRemoteDeploymentFeatureEventArgs e)
        {
            // The new flag is saved before it is applied, so it survives a restart.
            _cloudModuleSettingsRepository.Data.RemoteDeploymentModuleIsActive = e.FeatureEnabled;
            _cloudModuleSettingsRepository.SaveChanges();
            StartStopDownloadAndInstallationTask(_cloudModuleSettingsRepository.Data.RemoteDeploymentModuleIsActive);
        }
        /// <summary>
        /// Finds the tops of the dependency trees in a batch. For example, suppose A depends on B,
        /// B depends on C, and C and D have no dependencies. A is the only message with
        /// dependencies that nothing depends on, so it is a root. D neither has nor is a
        /// dependency, so it is a standalone root. The result is A and D.
        /// </summary>
        private static List<InternalMessage> SearchForRootNodes(List<InternalMessage> listOfAllMessages)
        {
            var rootmessages = new List<InternalMessage>();
            var AllMessagesWithDependencys = listOfAllMessages.Where(x => x.Payload.Manifest.Dependencies != null && x.Payload.Manifest.Dependencies.Any()).ToList();
            var upgradecodeOfDependencyList = new List<string>();
            foreach (var message1 in AllMessagesWithDependencys)
            {
                foreach (var dependency in message1.Payload.Manifest.Dependencies)
                {
                    upgradecodeOfDependencyList.Add(dependency.UpgradeCode);
                }
            }
            // Except compares the codes ordinally with case, and it also removes repeated codes.
            foreach (var upgradeCodeOfRootNode in AllMessagesWithDependencys.Select(x => x.Payload.Manifest.UpgradeCode).Except(upgradecodeOfDependencyList))
            {
                 // If several messages share an upgrade code, only the first one becomes the root.
                 var rootmessages1 = listOfAllMessages.FirstOrDefault(x => x.Payload.Manifest.UpgradeCode.Equals(upgradeCodeOfRootNode, StringComparison.InvariantCulture));
                 rootmessages.Add(rootmessages1);
            }

            var messageWithDependenciesAsDependency = new List<InternalMessage>();
            foreach (var upgradeCodeOfDependency in upgradecodeOfDependencyList)
            {
                 // A dependency code with no matching message in the batch adds null here. This
                 // does not affect the Except call below.
                 var singleinternalmessage = listOfAllMessages.FirstOrDefault(x => x.Payload.Manifest.UpgradeCode.Equals(upgradeCodeOfDependency, StringComparison.InvariantCulture));
                 messageWithDependenciesAsDependency.Add(singleinternalmessage);
            }
            // What remains are standalone messages: they have no dependencies and no message
            // depends on them.
            var treestructureroot = listOfAllMessages.Except(AllMessagesWithDependencys).Except(messageWithDependenciesAsDependency);
            rootmessages.AddRange(treestructureroot);
            return rootmessages;
        }

        private void CancelDownloadAndInstallationTask()
        {
            // There is nothing to cancel if the loop was never started or its task is already
            // cancelled.
            if (_downloadAndInstallTask == null || _downloadAndInstallTask.IsCanceled)
            {
                return;
            }

            // Only the first cancellation request waits. Later calls return without blocking once
            // the token is cancelled.
            if (!_downloadedAndInstallTaskCancellationTokenSource.IsCancellationRequested)
            {
                //Removing all the objects listening the messages
                StopSharingMessageToModules();
                //Waiting the event queues are completed
                Task.WhenAny(_downloadAndInstallTask, Task.Delay(TimeSpan.FromSeconds(30))).Wait();
            }
        }

        private void StopSharingMessageToModules()
        {
            _downloadedAndInstallTaskCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Dispose the components
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the components
        /// </summary>
        /// <param name="disposing"/>
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path does any cleanup.
            if (!disposing)
            {
                return;
            }
            
            // Makes repeated Dispose calls harmless.
            if (_alreadyDisposed)
            {
                return;
            }

            _alreadyDisposed = true;

            // The loop is cancelled, and given up to 30 seconds to finish, before the token source
            // and the handlers it calls are disposed.
            CancelDownloadAndInstallationTask();

            _downloadedAndInstallTaskCancellationTokenSource?.Dispose();
            _pendingMessageHandler?.Dispose();
            _downloadedMessageHandler?.Dispose();
            _remoteDeploymentClientForIoT?.Dispose();
        }
    }
}

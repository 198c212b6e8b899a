/*
 * Publishes run progress, instrument state, the current user and system messages to the IoT hub as
 * live-data payloads, and suppresses repeated run and state updates. Run and state publishing
 * compare a text snapshot of each update with the last one sent and queue a message only when it
 * differs. SendSystemMessage feeds back into run publishing: an abort or instrument-error message
 * sets a completion flag. That flag forces progress to 100 and, on the next run update in an error
 * state, makes the current time stand in for the estimated end before the flag is cleared. The
 * change caches are instance fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.Logging;
using MessageSeverity = Garlario.MAP.Contracts.Application.LiveData.MessageSeverity;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

namespace Garlario.IoT.Client.LiveData.FeedHandler
{
    internal class SystemStatusFeedHandler : ISystemStatusFeed
    {
        #region Fields

        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Set by SendSystemMessage after an abort or instrument error, read by
        /// CalculateRunProgressPercentage, and cleared by PublishRun.
        /// </summary>
        private bool _isRunCompleted;
        /// <summary>
        /// Concatenated snapshot of the last run update sent. It is null until the first one, so
        /// the first update always goes out.
        /// </summary>
        private string _lastSentRunInfo;
        /// <summary>
        /// Text of the last system state sent. It is null at start, so the first state is always
        /// published.
        /// </summary>
        private string _lastSentSystemState;
        private readonly IIoTHub _iotHub;

        #endregion Fields

        #region Constructors

        public SystemStatusFeedHandler(ILoggingChannelFactory loggingChannelFactory, IIoTHub iotHub)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SystemStatusFeedHandler));
            _iotHub = iotHub;
        }

        #endregion

        #region Methods

        public void PublishRun(RunInfo run)
        {
            // Computed before the flag check below, so a pending completion flag still yields 100
            // for this update even when the flag is then cleared.
            var runPercentage = CalculateRunProgressPercentage(run);

            var estimatedEndTime = run.EstimatedEndTime;
            // When an abort or instrument error was reported and the run is now in one of the
            // error states, the end time sent becomes the current time and the flag is reset.
            // Otherwise the flag stays set, and later calls keep reporting 100.
            if (_isRunCompleted && IsInFinishedState(run))
            {
                _isRunCompleted = false;
                estimatedEndTime = DateTime.Now;
            }

            // Both times go out as UTC round-trip ("o") strings with invariant culture,
            // independent of the machine's locale.
            var startTime = run.StartTime.ToUniversalTime()
                .ToString("o", CultureInfo.InvariantCulture);
            var endTime = estimatedEndTime.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);

            // Sends only when the name, times, state or whole-number percentage differ from the
            // last send, so a running job is resent each time its integer progress changes.
            if (HasRunChanges(run, runPercentage))
            {
                SendRunProperties(startTime, endTime, run.Name, run.State.ToString(), runPercentage);
                _loggingChannel.Log(() =>
                    $"UpdateRun( Name: {run.Name}, State: {run.State}, StartTime: {startTime}, EstimatedEndTime: {endTime} )");
            }
        }

        /// <summary>
        /// Builds a snapshot from the name, the start time, the run's own estimated end (not the
        /// replaced one), the state and the percentage. As a side effect it stores the snapshot
        /// when it differs, so calling this marks the update as sent.
        /// </summary>
        private bool HasRunChanges(RunInfo runInfo, int runPercentage)
        {
            var runInformation = new System.Text.StringBuilder();
            runInformation.Append(runInfo.Name);
            runInformation.Append(runInfo.StartTime);
            runInformation.Append(runInfo.EstimatedEndTime);
            runInformation.Append(runInfo.State);
            runInformation.Append(runPercentage);
            var hasChanges = _lastSentRunInfo != runInformation.ToString();
            if (hasChanges)
            {
                _lastSentRunInfo = runInformation.ToString();
            }

            return hasChanges;
        }

        /// <summary>
        /// Only these five error and abort states count as finished; any other state returns false.
        /// </summary>
        private static bool IsInFinishedState(RunInfo runInfo)
        {
            switch (runInfo.State)
            {
                case RunState.UserAborted:
                case RunState.InstrumentError:
                case RunState.LabwareError:
                case RunState.LiquidError:
                case RunState.LabwareCollision:
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Queues two entries in one batch: a RunInfo entry carrying the state and a RunName entry
        /// carrying the name, both with the same times and percentage.
        /// </summary>
        private void SendRunProperties(string startTime, string estimatedEndTime, string name, string state, int runPercentage)
        {
            _iotHub.EnqueueMessageToSend(
                new List<LiveMessagePayload>
                    {
                        new LiveRunInfo
                            {
                                DateTime = DateTime.Now,
                                StartTime = startTime,
                                EstimatedEndTime = estimatedEndTime,
                                MessageType = "RunInfo",
                                ProgressBarPercentage =  runPercentage,
                                Content = state,
                                MessageSeverity =  "Info"
                            },
                        new LiveRunInfo
                            {
                                DateTime = DateTime.Now,
                                StartTime = startTime,
                                EstimatedEndTime = estimatedEndTime,
                                MessageType = "RunName",
                                ProgressBarPercentage =  runPercentage,
                                Content = name,
                                MessageSeverity =  "Info"
                            }
                    }, MessageType.LiveData
            );
        }

        public void PublishSystemState(SystemState state)
        {
            // Compares by the state's text, so only a change in that text triggers a message.
            if (HasSystemStateChanges(state))
            {
                _iotHub.EnqueueMessageToSend(new List<LiveMessagePayload>
                {
                    new LiveMessagePayload
                    {
                        DateTime = DateTime
                            .Now,
                        MessageType = LiveDataTypes.InstrumentState.ToString(),
                        Content = state.ToString(),
                        MessageSeverity = MessageSeverity.Info.ToString()
                    }
                }, MessageType.LiveData);
                _loggingChannel.Log(() => $"UpdateSystemState( State: {state.ToString()} )");
            }
        }

        private bool HasSystemStateChanges(SystemState state)
        {
            // Updates the cache whenever it reports a change, so a repeated state is dropped until
            // a different one is seen.
            if (_lastSentSystemState != state.ToString())
            {
                _lastSentSystemState = state.ToString();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sent on every call, with no repeat check.
        /// </summary>
        public void PublishCurrentUser(string userId)
        {
            _iotHub.EnqueueMessageToSend(new List<LiveMessagePayload>
                {
                    new LiveMessagePayload
                        {
                            DateTime = DateTime.Now,
                            MessageType = LiveDataTypes.LoggedInUser.ToString(),
                            Content = userId,
                            MessageSeverity = MessageSeverity.Info.ToString()
                        }
                }, MessageType.LiveData);
            _loggingChannel.Log(() => $"UpdateCurrentUser( UserId: {userId} )");
        }

        public void SendSystemMessage(string message, Garlario.MAP.Contracts.Application.LiveData.MessageType messageType)
        {
            MessageSeverity severity;
            // Picks a default severity from the message type. Error and abort types map to Error,
            // state and action types map to Info, and labware info, logged-on user and logo URI
            // map to Warning.
            switch (messageType)
            {
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.InstrumentError:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.LabwareError:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.LabwareCollision:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.LiquidError:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.UserAborted:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.UserError:
                    severity = MessageSeverity.Error;
                    break;

                case Garlario.MAP.Contracts.Application.LiveData.MessageType.InstrumentState:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.InstrumentStatus:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.LabwareMovement:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.LiquidHandlingInstruction:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.UserAction:
                    severity = MessageSeverity.Info;
                    break;

                case Garlario.MAP.Contracts.Application.LiveData.MessageType.LabwareInfo:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.LoggedOnUser:
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.LogoUri:
                    severity = MessageSeverity.Warning;
                    break;

                // None has no default severity and is rejected. Any type not listed falls to the
                // enum's zero value.
                case Garlario.MAP.Contracts.Application.LiveData.MessageType.None:
                    throw new ArgumentException("Default severity can not be determined.", nameof(messageType));
                default:
                    severity = default(MessageSeverity);
                    break;
            }

            SendSystemMessage(message, messageType, severity);
        }

        public void SendSystemMessage(string message, Garlario.MAP.Contracts.Application.LiveData.MessageType messageType,
            MessageSeverity messageSeverity)
        {
            _iotHub.EnqueueMessageToSend(new List<LiveMessagePayload>
                {
                    new LiveMessagePayload
                        {
                            DateTime = DateTime.Now,
                            MessageType = messageType.ToString(),
                            Content = message,
                            MessageSeverity = messageSeverity.ToString()
                        }
                }, MessageType.LiveData
            );
            _loggingChannel.Log(() => $"{nameof(SendSystemMessage)}( Text: {message}, Type: {messageType} ), Severity: {messageSeverity}");
            
            // These two types mark the run as completed, so the next progress figure is forced to
            // 100. Other error types leave the flag unchanged.
            if (messageType == Garlario.MAP.Contracts.Application.LiveData.MessageType.UserAborted ||
                messageType == Garlario.MAP.Contracts.Application.LiveData.MessageType.InstrumentError)
            {
                _isRunCompleted = true;
            }
        }

        /// <summary>
        /// Maps the current time linearly between start and estimated end onto 0 to 100, clamping
        /// outside that span. For example, a start of 10:00, an end of 12:00 and a current time of
        /// 11:00 give a unit of 7,200 s × 10^7 ticks / 100 = 720,000,000 ticks, and 36,000,000,000
        /// / 720,000,000 = 50.
        /// </summary>
        private int CalculateRunProgressPercentage(RunInfo runInfo)
        {

            int percentage;
            var now = DateTime.Now;
            if (now.CompareTo(runInfo.StartTime) <= 0)
            {
                percentage = 0;
            }
            else
            {
                if (now.CompareTo(runInfo.EstimatedEndTime) >= 0)
                {
                    percentage = 100;
                }
                else
                {
                    var unit = Convert.ToDouble((runInfo.EstimatedEndTime.Ticks - runInfo.StartTime.Ticks)) /100;
                    // Convert.ToInt32 rounds the double to the nearest integer, with halves going
                    // to the even value.
                    percentage = Convert.ToInt32((now.Ticks - runInfo.StartTime.Ticks) / unit);
                }
            }

            // A pending completion flag overrides the computed figure with 100.
            return _isRunCompleted ? 100 : percentage;
        }

        #endregion
    }
}

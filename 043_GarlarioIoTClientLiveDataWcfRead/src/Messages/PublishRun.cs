/*
 * Publishes a changed adapter run to the system status feed in up to two steps. Send first
 * publishes the run's system state, converted to the MAP state. For device type "EVO" it stops
 * there; otherwise it also publishes a RunInfo whose run state is derived from the same system
 * state. Failures in either conversion or publication are logged and swallowed. A failure after
 * the first publish therefore leaves the state sent but no run.
 */
using System;
using Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    internal class PublishRun : IWCFLiveMessage
    {
        private readonly SystemAdapter.Run _changedRun;
        private readonly string _deviceType;
        private readonly ISystemStatusFeed _systemStatusFeed;
        private readonly ILoggingChannel _loggingChannel;

        public PublishRun(SystemAdapter.Run changedRun, string deviceType, ISystemStatusFeed systemStatusFeed, ILoggingChannel loggingChannel)
        {
            _changedRun = changedRun;
            _deviceType = deviceType;
            _systemStatusFeed = systemStatusFeed;
            _loggingChannel = loggingChannel;
        }

        public void Send()
        {
            try
            {
                // Because this comes first, the state is published even when the run is skipped
                // below or later fails.
                _systemStatusFeed.PublishSystemState(ConvertSystemState(_changedRun.ActualSystemState));

                // This is an exact, case-sensitive match, so "evo" is not skipped. A null device
                // type throws here, after the state was already published, and the exception is
                // logged.
                if (_deviceType.Equals("EVO", StringComparison.InvariantCulture))
                {
                    return;
                }

                _systemStatusFeed.PublishRun(
                    new RunInfo(
                        _changedRun.Name,
                        _changedRun.StartTime,
                        _changedRun.EndTime,
                        ConvertSystemSateToRunState(_changedRun.ActualSystemState)));
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Cannot publish run: ", ex);
            }
        }

        /// <summary>
        /// NotConnected becomes Unknown and User_Interaction_Required becomes
        /// UserInteractionRequired; the others keep their names. A value outside the seven defined
        /// members throws InvalidEnumArgumentException, so nothing at all is published.
        /// </summary>
        private Garlario.MAP.Contracts.Application.LiveData.SystemState ConvertSystemState(SystemAdapter.SystemState state)
        {
            Garlario.MAP.Contracts.Application.LiveData.SystemState converted;
            switch (state)
            {
                case SystemAdapter.SystemState.Paused: converted = Garlario.MAP.Contracts.Application.LiveData.SystemState.Paused; break;
                case SystemAdapter.SystemState.Error: converted = Garlario.MAP.Contracts.Application.LiveData.SystemState.Error; break;
                case SystemAdapter.SystemState.Idle: converted = Garlario.MAP.Contracts.Application.LiveData.SystemState.Idle; break;
                case SystemAdapter.SystemState.NotConnected: converted = Garlario.MAP.Contracts.Application.LiveData.SystemState.Unknown; break;
                case SystemAdapter.SystemState.Running: converted = Garlario.MAP.Contracts.Application.LiveData.SystemState.Running; break;
                case SystemAdapter.SystemState.Stopped: converted = Garlario.MAP.Contracts.Application.LiveData.SystemState.Stopped; break;
                case SystemAdapter.SystemState.User_Interaction_Required: converted = Garlario.MAP.Contracts.Application.LiveData.SystemState.UserInteractionRequired; break;
                default: throw new System.ComponentModel.InvalidEnumArgumentException();
            }
            return converted;
        }

        /// <summary>
        /// Collapses several system states into one run state. Idle, Paused and
        /// User_Interaction_Required all read as a paused run, so an idle system reports its run as
        /// Paused, not Stopped.
        /// </summary>
        private static RunState ConvertSystemSateToRunState(SystemAdapter.SystemState changedRunActualSystemState)
        {
            switch (changedRunActualSystemState)
            {
                case SystemAdapter.SystemState.Idle:
                case SystemAdapter.SystemState.Paused:
                case SystemAdapter.SystemState.User_Interaction_Required:
                    return RunState.Paused;

                case SystemAdapter.SystemState.NotConnected:
                    return RunState.Unknown;

                case SystemAdapter.SystemState.Running:
                    return RunState.Running;

                case SystemAdapter.SystemState.Error:
                    return RunState.Error;

                case SystemAdapter.SystemState.Stopped:
                    return RunState.Stopped;

                default:
                    // Not reached for values ConvertSystemState accepted: Send calls that method
                    // first with the same value, and it throws on the same unknown values.
                    throw new ArgumentException($"{changedRunActualSystemState} cannot be converted to RunState");
            }
        }
    }
}

/*
 * Publishes a changed adapter job as a run on the system status feed. Send maps the job state to a
 * run state and widens a zero or negative duration to one second. It then publishes a RunInfo, and
 * logs any failure instead of throwing it.
 */
using System;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    internal class PublishJob : IWCFLiveMessage
    {
        private readonly SystemAdapter.Job _changedJob;
        private readonly ISystemStatusFeed _systemStatusFeed;
        private readonly ILoggingChannel _loggingChannel;

        public PublishJob(
            SystemAdapter.Job changedJob,
            ISystemStatusFeed systemStatusFeed,
            ILoggingChannel loggingChannel)
        {
            _changedJob = changedJob;
            _systemStatusFeed = systemStatusFeed;
            _loggingChannel = loggingChannel;
        }

        public void Send()
        {
            try
            {
                RunState newRunState = ConvertJobStateToRunState(_changedJob.ActualJobState);
                // If the end is at or before the start, the end becomes the start plus one second.
                // For example, start 10:00:00 and end 09:59:58 are published as 10:00:00 to
                // 10:00:01. The new end is written into the job object itself.
                if (_changedJob.EndTime.Subtract(_changedJob.StartTime).TotalSeconds <= 0)
                {
                    _changedJob.EndTime = _changedJob.StartTime.AddSeconds(1);
                }

                _systemStatusFeed.PublishRun(
                    new RunInfo(
                        _changedJob.Name,
                        _changedJob.StartTime,
                        _changedJob.EndTime,
                        newRunState));
            }
            catch (Exception ex)
            {
                // Catching every exception keeps a failed publish from ending the loop in
                // WCFLiveMessageSender, which has no handler of its own.
                _loggingChannel.LogException(() => "Can not publish job: ", ex);
            }
        }

        /// <summary>
        /// Scheduled has no run counterpart and becomes Unknown. Any value outside the five listed
        /// throws, which Send catches and logs, so nothing is published for that job.
        /// </summary>
        private static RunState ConvertJobStateToRunState(SystemAdapter.Job.JobState jobState)
        {
            RunState converted;
            switch (jobState)
            {
                case SystemAdapter.Job.JobState.Stopped: converted = RunState.Stopped; break;
                case SystemAdapter.Job.JobState.Finished: converted = RunState.Finished; break;
                case SystemAdapter.Job.JobState.Scheduled: converted = RunState.Unknown; break;
                case SystemAdapter.Job.JobState.Running: converted = RunState.Running; break;
                case SystemAdapter.Job.JobState.Paused: converted = RunState.Paused; break;
                default: throw new System.ComponentModel.InvalidEnumArgumentException();
            }

            return converted;
        }
    }
}

/*
 * Immutable record of a run, holding a name that may be null, a start time, an estimated end time
 * and a state, all fixed by the constructor.
 */
using System;

using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Application.LiveData
{
    public class RunInfo
    {
        public RunInfo( [CanBeNull] string name, DateTime startTime, DateTime estimatedEndTime, RunState state )
        {
            PreCondition.AssertGreaterThan( startTime, estimatedEndTime, nameof( estimatedEndTime ) );
            // Name is stored as passed, including null.
            Name = name;
            StartTime = startTime;
            EstimatedEndTime = estimatedEndTime;
            State = state;
        }

        public DateTime StartTime { get; }

        public DateTime EstimatedEndTime { get; }

        public string Name { get; }

        public RunState State { get; }
    }
}

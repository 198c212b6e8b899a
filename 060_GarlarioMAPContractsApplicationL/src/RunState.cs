/*
 * Run states have no explicit values, so Scheduled is 0 and the default, and later members count
 * up in declared order.
 */
namespace Garlario.MAP.Contracts.Application.LiveData
{
    public enum RunState
    {
        Scheduled,

        Running,

        FinishedSuccessful,

        FinishedWithWarnings,

        FinishedWithErrors,

        Paused,

        Aborted,

        Stopped,

        Finished,

        Unknown,

        Error,

        UserAborted,

        InstrumentError,

        LabwareError,

        LiquidError,

        LabwareCollision,
    }
}

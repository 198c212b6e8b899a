/*
 * Five restart choices, ordered from VeryShort to VeryLong, then None.
 */
namespace Garlario.IoT.Client.Parser.Contracts
{
    public enum RestartMode
    {
        VeryShort,

        Short,

        Long,

        VeryLong,

        None
    }
}

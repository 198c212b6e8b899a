/*
 * State groups for exchanges: Assigned is -1, then Pending 0, Success 1, Error 2.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public enum ExchangeStateGroup
    {
        Assigned = -1,

        Pending,

        Success,

        Error
    }
}

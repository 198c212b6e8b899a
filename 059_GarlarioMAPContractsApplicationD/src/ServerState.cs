/*
 * Four server states carried by ServerStateEventArgs for connection change events.
 */
namespace Garlario.MAP.Contracts.Application.Deployment
{
    public enum ServerState
    {
        Running,
        Offline,
        Available,
        NotAvailable
    }
}

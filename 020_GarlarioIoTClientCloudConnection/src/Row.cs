/*
 * Plain data holder pairing an AppKey string with a Guid string.
 */
namespace Garlario.IoT.Client.CloudConnection.Register.Contracts
{
    public class Row
    {
        public string AppKey { get; set; }

        public string Guid { get; set; }

    }
}

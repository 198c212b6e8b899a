/*
 * Resource metadata whose members match InternalRemoteDeploymentResourceMetadata one for one, all
 * held as strings.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class ResourceMetadata
    {
        public string name { get; set; }
        public string version { get; set; }
        public string freeText { get; set; }
        public string createdOn { get; set; }
        public string upgradeCode { get; set; }
        public string compatibility { get; set; }
        public string productCode { get; set; }
    }
}

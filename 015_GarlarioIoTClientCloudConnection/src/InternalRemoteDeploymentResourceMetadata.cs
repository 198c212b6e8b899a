/*
 * Remote-deployment resource metadata, with every member held as a plain string.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class InternalRemoteDeploymentResourceMetadata
    {
        public string name { get; set; }
        public string version { get; set; }
        public string freeText { get; set; }
        /// <summary>
        /// createdOn stays a string, so no date parsing happens here.
        /// </summary>
        public string createdOn { get; set; }
        public string upgradeCode { get; set; }
        public string compatibility { get; set; }
        public string productCode { get; set; }
    }
}

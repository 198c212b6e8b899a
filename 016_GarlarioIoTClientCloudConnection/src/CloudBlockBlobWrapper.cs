using System;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;

namespace Garlario.IoT.Client.CloudConnection.IoTHub
{
    // This is workaround because we are not able to stub CloudBlockBlob with mock framework.
    internal class CloudBlockBlobWrapper : ICloudBlockBlobWrapper
    {
        /// <summary>
        /// Creates a new blob reference per call from the SAS URI, so no state is kept between
        /// uploads.
        /// </summary>
        public Task UploadFromFileAsync(Uri uploadUri, string absoluteFilePath)
        {
            return new CloudBlockBlob(uploadUri).UploadFromFileAsync(absoluteFilePath);
        }
    }
}

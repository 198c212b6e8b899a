/*
 * Contract for pushing a local file to Azure Storage, using a device client and its SAS URI
 * response.
 */
using Microsoft.Azure.Devices.Client.Transport;
using Microsoft.Azure.Devices.Client;
using System.Threading.Tasks;

namespace Garlario.IoT.Client.CloudConnection.IoTHub
{
    /// <summary>
    /// Upload file to Azure Storege
    /// </summary>
    public interface IFileUploader
    {
        Task UploadFileAsync(string absoluteFilePath, IDeviceClient deviceClient, FileUploadSasUriResponse sasUriResponse);
    }
}

/*
 * Abstracts uploading a local file to a given blob URI, so callers can be tested.
 */
using System;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Diagnostics.CodeAnalysis;

namespace Garlario.IoT.Client.CloudConnection.IoTHub;

internal interface ICloudBlockBlobWrapper
{
    Task UploadFromFileAsync(Uri uploadUri, string absoluteFilePath);

}

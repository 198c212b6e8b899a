/*
 * Computes the remote deployment download folder under the machine-wide application data
 * directory, recomputing it on each read.
 */
using System;
using System.IO;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment;

internal class DownloadPath : IDownloadPath
{
    public string FolderPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Garlario", "IoT Client", "Remote Deployment");
}

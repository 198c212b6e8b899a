/*
 * Contract for extracting the files belonging to a list of internal messages.
 */
using System.Collections.Generic;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal interface IDdpFileExtractor
    {
        void ExtractFiles(List<InternalMessage> messagesToExtract);
    }
}

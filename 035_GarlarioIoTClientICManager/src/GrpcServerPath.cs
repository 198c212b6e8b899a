/*
 * Builds the gRPC server folder path under the 32-bit Program Files folder, in Garlario\IoT
 * Client.
 */
using System;
using System.IO;

namespace Garlario.IoT.Client.IC.Manager
{
    class GrpcServerPath : IGrpcServerPath
    {
        public string PathOfGrpcServerExe => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Garlario", "IoT Client", "InterprocessCommunicationServer");
    }
}

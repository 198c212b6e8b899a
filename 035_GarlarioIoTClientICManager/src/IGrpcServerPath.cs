/*
 * Supplies the folder that holds the gRPC server executable, which is also its working directory.
 */
namespace Garlario.IoT.Client.IC.Manager
{
    interface IGrpcServerPath
    {
        string PathOfGrpcServerExe { get; }
    }
}

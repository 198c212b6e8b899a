/*
 * Protobuf enum for package states; OriginalName gives the name each value has in the proto
 * schema, and Available, as value 0, is the default for an unset proto3 field.
 */
using Google.Protobuf.Reflection;

namespace InterProcessCommunicator.Common
{
    public enum StatusType 
    {
        [OriginalName("Available")]
        Available = 0,
        [OriginalName("Downloading")]
        Downloading = 1,
        [OriginalName("Error")]
        Error = 2,
        [OriginalName("Installing")]
        Installing = 3,
        [OriginalName("ReadyToInstall")]
        ReadyToInstall = 4,
        [OriginalName("Success")]
        Success = 5,
    }
}

/*
 * Protobuf enum for the download mode; ReceiveDownloadSettingsChanged casts it to the contracts
 * enum by numeric value.
 */
using Google.Protobuf.Reflection;

namespace InterProcessCommunicator.Common
{
    public enum DownloadMode
    {
        [OriginalName("BeforeNotification")]
        BeforeNotification = 0,
        [OriginalName("AfterNotification")]
        AfterNotification = 1,
    }
}

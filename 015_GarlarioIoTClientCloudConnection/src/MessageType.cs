/*
 * Message kinds, some with explicit numbers, so gaps exist: no member takes the values 4, 5 or 17.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public enum MessageType
    {
        None = -1,
        HistoricalData,
        LiveData,
        RunInfo,
        Instrument,
        /// <summary>
        /// Pinned to 6, after Instrument at 3, so OrgMngmtData is 7 and ResetParsing continues at
        /// 8.
        /// </summary>
        QcData=6,
        OrgMngmtData=7,
        ResetParsing,
        RD_ExchangeMessage,
        RD_SyncMessage,
        RD_ExchangeNotification,
        RD_RefreshTokenRequest,
        RD_RefreshTokenResponse,
        RD_Audit,
        Software,
        OsData,
        /// <summary>
        /// Pinned to 18 while OsData is 16, which leaves 17 unused.
        /// </summary>
        ConnectionCheck=18,
        RD_FeedbackForReceivedExchangeInfo,
        Hardware,
        SystemConfig,
        PropertyUpdate,
        RemoteUpdate,
        RemoteCommandPushPackage,
        ConnectionMessages,
        ApplicationToHost,
        ResetToCloud,
        DeviceRemoteDeployment,
        RemoteDeployment,
        RemoteDeploymentTokenRequest,
        RemoteDeploymentStatusExchange
    }
}

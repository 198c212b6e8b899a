/*
 * Turns instrument identity details, a webcam address and a display alias, into single live-data
 * messages with Info severity and queues them on the IoT hub, then logs each call. Both methods
 * build a one-element payload list and enqueue it under the live-data message type. The class
 * holds no state beyond its logging channel and hub, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.Logging;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

namespace Garlario.IoT.Client.LiveData.FeedHandler
{
    public class InstrumentInfoFeedHandler : IInstrumentInfoFeed
    {
        private const string MESSAGE_SEVERITY_INFO = "Info";
        private readonly ILoggingChannel _loggingChannel;
        private readonly IIoTHub _iotHub;

        public InstrumentInfoFeedHandler(ILoggingChannelFactory loggingChannelFactory, IIoTHub iotHub)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(InstrumentInfoFeedHandler));
            _iotHub = iotHub;
        }

        public void SetWebcamUri(Uri webcamUri)
        {
            // A null Uri sends and logs nothing. A relative Uri would make AbsoluteUri throw
            // below, before anything is queued.
            if (webcamUri == null)
            {
                return;
            }


            _iotHub.EnqueueMessageToSend(new List<LiveMessagePayload>
                {
                    new LiveMessagePayload
                        {
                            MessageType = LiveDataTypes.WebcamUrl.ToString(),
                            Content = webcamUri.AbsoluteUri,
                            DateTime = DateTime.Now,
                            MessageSeverity = MESSAGE_SEVERITY_INFO
                        }
                }, MessageType.LiveData);
            // The log shows only the path part of the address, while the queued message carries
            // the full absolute URI.
            _loggingChannel.Log(() => $"{nameof(SetWebcamUri)}( Uri: {webcamUri.AbsolutePath} )");
        }

        public void SetInstrumentAlias(string alias)
        {
            _iotHub.EnqueueMessageToSend(new List<LiveMessagePayload>
                {
                    new LiveMessagePayload
                        {
                            MessageType = LiveDataTypes.InstrumentName.ToString(),
                            Content = alias,
                            DateTime = DateTime.Now,
                            MessageSeverity = MESSAGE_SEVERITY_INFO
                        }
                }, MessageType.LiveData);
            _loggingChannel.Log(() => $"{nameof(SetInstrumentAlias)}( Alias: {alias} )");
        }
    }
}

using System;
using Grpc.Core;
using Garlario.IoT.Client.PropertyUpdater.Proto;

namespace Garlario.IoTClient.PropertyUpdaterClient
{
    /// <summary>
    /// IPropertyUpdaterClientWrapper
    /// </summary>
    public interface IPropertyUpdaterClientWrapper : IDisposable
    {
        /// <summary>
        /// AsyncServerStreamingCall for Consumer
        /// </summary>
        /// <returns>The streaming call</returns>
        AsyncServerStreamingCall<Empty> IsAliveForConsumer();

        /// <summary>
        /// AsyncServerStreamingCall for Consumer
        /// </summary>
        /// <param name="property"> PropertyMessage </param>
        /// <returns>The streaming call</returns>
        AsyncServerStreamingCall<PropertyMessage> GetPropertyForConsumer(PropertyMessage property);

        /// <summary>
        /// AsyncServerStreamingCall for Consumer
        /// </summary>
        /// <param name="property"> PropertyMessage </param>
        /// <returns>The streaming call</returns>
        AsyncServerStreamingCall<PropertyMessage> UpdatePropertyForConsumer(PropertyMessage property);
    }
}

/*
 * Contract for turning one deserialized cloud Message into an InternalMessage.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.MessageHandlers.Converter
{
    public interface IInternalMessageConverter
    {
         InternalMessage Convert(Message message);
    }
}

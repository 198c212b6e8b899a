/*
 * Wraps JSON work: writing to a TextWriter, serializing to a string, and deserializing into type
 * T.
 */
using System.IO;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IJsonSerializerWrapper
    {
        void SerializeToFile(TextWriter textWriter, object value);

        string Serialize(object valueToSerialize);

        T Deserialize<T>(string value);
    }
}

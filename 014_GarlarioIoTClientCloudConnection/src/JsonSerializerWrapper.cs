/*
 * Holds one Newtonsoft JsonSerializer, set to indented output, and uses it for three jobs: writing
 * an object to a caller's writer, writing it to a string, and reading a typed object back from a
 * string. All three methods share that instance and its settings.
 */
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    /// <summary>
    ///     Wrapper for Map ISerializer interface.
    /// </summary>
    /// <remarks>
    ///     Due to issues with Map Serializer interface deserialization (no concept of deserialized default values),
    ///     json is directly used by repositories. <see cref="IJsonSerializerWrapper"/>
    /// </remarks>
    [ImplementsDIType(typeof(IJsonSerializerWrapper))]
    public class JsonSerializerWrapper : IJsonSerializerWrapper
    {
        #region Constructors

        public JsonSerializerWrapper()
        {
            _jsonObj = new JsonSerializer
            {
                Formatting = Formatting.Indented
            };
        }

        #endregion

        #region IJsonSerializerWrapper Members

        public void SerializeToFile(TextWriter textWriter, object value)
        {
            // The caller owns textWriter and must flush or dispose it.
            _jsonObj.Serialize(textWriter, value);
        }

        public string Serialize(object valueToSerialize)
        {
            // The invariant culture keeps number and date text independent of the machine locale.
            // Disposing the JsonTextWriter closes stringWriter, but ToString still returns its
            // contents.
            var stringWriter = new StringWriter(new StringBuilder(256), CultureInfo.InvariantCulture);
            using (var jsonWriter = new JsonTextWriter(stringWriter))
            {
                jsonWriter.Formatting = _jsonObj.Formatting;
                // A null type makes the serializer use the value's runtime type.
                _jsonObj.Serialize(jsonWriter, valueToSerialize, null);
            }
            return stringWriter.ToString();
        }

        public T Deserialize<T>(string value)
        {
            // Properties missing from the JSON keep whatever the target type's constructor or
            // initializers assigned.
            using (var jsonReader = new JsonTextReader(new StringReader(value)))
            {
                return _jsonObj.Deserialize<T>(jsonReader);
            }
        }

        #endregion

        #region Fields

        private readonly JsonSerializer _jsonObj;

        #endregion
    }
}

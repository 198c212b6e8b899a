/*
 * Turns JSON into concrete InternalMessagePayloadBase subtypes: a static table maps each payload's
 * UniqueClassName to a factory, and ReadJson reads that property, creates the matching instance
 * and populates it from the same JSON object.
 */
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class InternalMessagePayloadJsonConverter : JsonConverter
    {
        /// <summary>
        /// Each factory gives every read a fresh payload object, so deserialized payloads never
        /// share an instance.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Func<InternalMessagePayloadBase>> Payloads;

        static InternalMessagePayloadJsonConverter()
        {
            Payloads = new ConcurrentDictionary<string, Func<InternalMessagePayloadBase>>();

            // A throwaway instance supplies the key, so the key matches the name the type itself
            // reports.
            RegisterPayload(
                new InternalMessageRemoteDeploymentPayload().UniqueClassName,
                () => new InternalMessageRemoteDeploymentPayload());

            RegisterPayload(
                new InternalMessagePropertyUpdatePayload().UniqueClassName,
                () => new InternalMessagePropertyUpdatePayload());
        }

        private static void RegisterPayload(string uniqueName, Func<InternalMessagePayloadBase> instance)
        {
            // Registering the same name twice keeps the later factory.
            Payloads[uniqueName] = instance;
        }

        /// <summary>
        /// A name with no registered factory makes the indexer throw KeyNotFoundException.
        /// </summary>
        private static InternalMessagePayloadBase GetInternalMessagePayload(string uniqueName)
        {
            // ReSharper disable once PossibleNullReferenceException
            return Payloads[uniqueName].Invoke();
        }

        public override bool CanWrite => false;
        public override bool CanRead => true;

        public override bool CanConvert(Type objectType) => objectType == typeof(InternalMessagePayloadBase);

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            // Date-like strings stay raw strings in the JObject and payload rather than becoming
            // DateTime values.
            reader.DateParseHandling = DateParseHandling.None;
            serializer.DateParseHandling = DateParseHandling.None;

            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JObject jo = JObject.Load(reader);
            // A missing property gives null, which the dictionary lookup rejects with an
            // exception.
            var uniqueClassName = jo["UniqueClassName"]?.Value<string>();

            InternalMessagePayloadBase payload = GetInternalMessagePayload(uniqueClassName);
            // Without a serializer, the payload keeps its constructor defaults.
            serializer?.Populate(jo.CreateReader(), payload);
            return payload;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new System.NotSupportedException(); }
    }
}

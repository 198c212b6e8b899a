/*
 * Carries instrument registration details; Newtonsoft.Json serializes every public property except
 * those marked JsonIgnore.
 */
using Newtonsoft.Json;

namespace Garlario.IoT.Client.CloudConnection.Register.Contracts
{
    public class RegistrationRequestModel
    {
        public string HistoricalLogPath { get; set; }

        public int Size { get; set; }

        public string SerialNo { get; set; }

        public string Alias { get; set; }

        public string Location { get; set; }

        public string SwVersion { get; set; }

        public string DeviceType { get; set; }

        /// <summary>
        /// TempSize is excluded from the serialized JSON, unlike Size above, which is serialized.
        /// </summary>
        [JsonIgnore]
        public string TempSize { get; set; }

        public string TimeZone { get; set; }

        public string ApplicationLogPath { get; set; }

        public string CustomSsl { get; set; }

        /// <summary>
        /// Username and Password are marked JsonIgnore, so they never appear in JSON produced
        /// through Newtonsoft.Json.
        /// </summary>
        [JsonIgnore]
        public string Username { get; set; }

        [JsonIgnore]
        public string Password { get; set; }

        /// <summary>
        /// ActionCanceled is likewise left out of the JSON and is only set or read on the object
        /// itself.
        /// </summary>
        [JsonIgnore]
        public bool ActionCanceled { get; set; }
    }
}

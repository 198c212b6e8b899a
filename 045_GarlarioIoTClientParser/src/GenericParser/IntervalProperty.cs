namespace Garlario.IoT.Client.Parser.GenericParser
{
    using System;

    /// <summary>
    /// An aggregated or monthly property: its values per sub entry and the time of its last upload.
    /// </summary>
    [Serializable]
    public class IntervalProperty
    {
        public string Property { get; set; }

        public SerializableDictionary<string, long> SubEntries { get; set; }

        public DateTime LastUploadDateTime { get; set; }
    }
}

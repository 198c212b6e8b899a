/*
 * Declares a string key-value store that can add, update or increment entries by key, return every
 * entry as a dictionary, and delete itself.
 */
namespace Garlario.IoT.Client.Parser.Contracts
{
    using System.Collections.Generic;

    public interface IConfigurationFileRepository
    {
        void AddOrUpdateKeyValuePair(string key, string value);

        void IncrementKeyValuePair(string key);

        string UnexpectedError { get; }

        string ConnectionLost { get; }

        bool Delete();

        Dictionary<string, string> Get();
    }
}

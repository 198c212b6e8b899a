/*
 * Service contract that returns status entries as a string-to-string dictionary.
 */
using System.Collections.Generic;

namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    public interface IStatusService : IService
    {
        IDictionary<string, string> RetrieveStatus();
    }
}

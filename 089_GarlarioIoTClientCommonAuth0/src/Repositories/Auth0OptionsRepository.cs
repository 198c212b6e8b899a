using System;
using System.IO;
using Newtonsoft.Json;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Common.Auth0.Repositories
{
    /// <summary>
    /// Reads the options from the data store entry "IAuth0Options" (JSON) once, when created.
    /// </summary>
    public class Auth0OptionsRepository : IAuth0OptionsRepository
    {
        public IAuth0Options Data { get; }

        public Auth0OptionsRepository(IDataStore dataStore, ILoggingChannelFactory loggingChannelFactory)
        {
            var loggingChannel = loggingChannelFactory.CreateChannel(typeof(Auth0OptionsRepository));
            if (!dataStore.DoesNameExist("IAuth0Options", typeof(IAuth0Options)))
            {
                loggingChannel.Log(() => "No Auth0 options are stored.", Severity.Warning);
                return;
            }

            try
            {
                using (var reader = new StreamReader(dataStore.OpenToRead("IAuth0Options", typeof(IAuth0Options))))
                {
                    Data = JsonConvert.DeserializeObject<Auth0Options>(reader.ReadToEnd());
                }
            }
            catch (Exception e)
            {
                loggingChannel.LogException(() => "Reading the Auth0 options failed.", e);
            }
        }
    }
}

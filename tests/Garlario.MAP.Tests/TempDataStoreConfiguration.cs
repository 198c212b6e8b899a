using System;
using System.IO;
using Garlario.MAP.Services.DataStore;

namespace Garlario.MAP.Tests
{
    /// <summary>
    /// The host's data store configuration, pointed at the given or a fresh temporary folder.
    /// </summary>
    public sealed class TempDataStoreConfiguration : IDataStoreConfiguration, IDisposable
    {
        public TempDataStoreConfiguration(string baseDirectory = null)
        {
            BaseDirectory = baseDirectory ?? Path.Combine(Path.GetTempPath(), "Garlario.Tests", Guid.NewGuid().ToString("N"));
        }

        public string ApplicationName => "IoT-Client";

        public string BaseDirectory { get; }

        public void Dispose()
        {
            if (Directory.Exists(BaseDirectory))
            {
                Directory.Delete(BaseDirectory, true);
            }
        }
    }
}

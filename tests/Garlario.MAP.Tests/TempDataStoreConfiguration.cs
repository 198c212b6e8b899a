using System;
using System.IO;
using Garlario.MAP.Services.DataStore;

namespace Garlario.MAP.Tests
{
    /// <summary>
    /// The host's data store configuration, pointed at a fresh temporary folder.
    /// </summary>
    public sealed class TempDataStoreConfiguration : IDataStoreConfiguration, IDisposable
    {
        public string ApplicationName => "IoT-Client";

        public string BaseDirectory { get; } = Path.Combine(Path.GetTempPath(), "Garlario.MAP.Tests", Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(BaseDirectory))
            {
                Directory.Delete(BaseDirectory, true);
            }
        }
    }
}

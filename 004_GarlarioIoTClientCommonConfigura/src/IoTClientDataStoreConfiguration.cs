/*
 * Supplies data-store settings as constants: a fixed application name and no base directory.
 */
using Garlario.MAP.Services.DataStore;

namespace Garlario.IoT.Client.Common.Configuration
{
    public class IoTClientDataStoreConfiguration : IDataStoreConfiguration
    {
        public string ApplicationName
        {
            get
            {
                return "IoT-Client";
            }
        }

        public string BaseDirectory
        {
            get
            {
                // Always null, so no base directory is supplied.
                return null;
            }
        }
    }
}

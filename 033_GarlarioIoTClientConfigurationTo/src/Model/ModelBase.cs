/*
 * Base class for the tool's models that exposes the device type, asked afresh from the subclass's
 * service on every read.
 */
using Garlario.IoT.Client.ConfigurationTool.Services;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    internal class ModelBase
    {
        private readonly IService _service;

        protected ModelBase(IService service)
        {
            _service = service;
        }

        public string DeviceType => _service.RetrieveDeviceType();
    }
}

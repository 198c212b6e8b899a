/*
 * Builds a MEF-based container for the proxy: fixed configuration objects are registered as
 * instances, then parts are loaded from every DLL beside this assembly and from this assembly
 * itself; Get resolves types from that container.
 */
namespace Garlario.IoT.Client.LiveData.WcfProxy
{
  using System.IO;
  using System.Reflection;
  using Garlario.IoT.Client.Common.Configuration;
  using Garlario.MAP.Contracts.Services.DependencyInjection;
  using Garlario.MAP.Contracts.Services.Logging;
  using Garlario.MAP.Services.Cryptography;
  using Garlario.MAP.Services.DataStore;
  using Garlario.MAP.Services.DependencyInjection.MEF;
  using Garlario.MAP.Services.Logging;

  internal class InstanceFactory
  {
    private readonly IContainer _container;

    public InstanceFactory()
    {
      var registry = new MefRegistry();

      _container = registry.CreateContainer();

      // Folder of the running assembly, so DLLs beside it are found whatever the working directory
      // is.
      var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      registry.RegisterInstance<IDataStoreConfiguration>(new IoTClientDataStoreConfiguration());
      registry.RegisterInstance<ICryptoConfiguration>(new IoTClientCryptoConfiguration());
      registry.RegisterInstance<LoggingConfiguration>(new LoggingConfiguration(Severity.Debug));
      registry.RegisterDirectory(path, "*.dll");
      // If this assembly is an .exe, the *.dll scan skips it; this registers its own parts either
      // way.
      registry.RegisterAssembly(typeof(InstanceFactory).Assembly);
    }

    public T Get<T>()
    {
      return _container.Resolve<T>();
    }
  }
}

namespace Garlario.IoT.Client.LiveData.WcfProxy
{
  using System;

  internal static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    private static void Main(string[] args)
    {
      var wcfProxy = new WcfProxy();

      wcfProxy.SetupProxy();

      // Feed reading carries on until a key is pressed; returning ends the process.
      Console.ReadKey();
    }
  }
}

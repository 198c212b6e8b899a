namespace Garlario.IoT.Client.LiveData.WcfProxy
{
  using System;
  using System.Threading;

  internal static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    private static void Main(string[] args)
    {
      var wcfProxy = new WcfProxy();

      wcfProxy.SetupProxy();

      // Feed reading carries on until a key is pressed; returning ends the process. Without a
      // console to read a key from (Mono returns at once then), it carries on until killed.
      if (Console.IsInputRedirected)
        Thread.Sleep(Timeout.Infinite);
      else
        Console.ReadKey();
    }
  }
}

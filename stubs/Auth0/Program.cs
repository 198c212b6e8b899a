// Stand-in for the Auth0 sign-in service (see TokenEndpoint).
// Usage: mono Auth0StandIn.exe <prefix, e.g. http://127.0.0.1:5080/> <client id> <client secret>
using System;
using System.Threading;

namespace Auth0StandIn
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var closeEvent = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                closeEvent.Set();
            };

            using (new TokenEndpoint(args[0], args[1], args[2]))
            {
                Console.WriteLine($"Auth0 stand-in listening on {args[0]}oauth/token, press Ctrl+C to stop.");
                closeEvent.WaitOne();
            }
        }
    }
}

// Stand-in for the local certificate service JalteNorService.exe (see HttpServer.cs).
// Start: mono JalteNorService.exe   (JalteNor starts it from its own folder)
using System;
using System.Threading;

namespace GGZYServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            HttpServer server = new HttpServer();
            try
            {
                server.Start();
            }
            catch (Exception ex)
            {
                // Most often the port is taken: the service is already running.
                Console.Error.WriteLine("JalteNorService: port " + server.PORT + ": " + ex.Message);
                return 1;
            }
            Console.WriteLine("JalteNorService listening on http://127.0.0.1:" + server.PORT + "/ggzy");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

// Stand-in for the local certificate service JalteNorService.exe (see HttpServer.cs).
// Start: mono JalteNorService.exe   (JalteNor starts it from its own folder)
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace GGZYServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // JalteNor starts it as "<folder>\JalteNorService.exe"; Mono then takes the folder before the last '/' as the
            // program's own, so the libraries beside the exe are looked up here.
            string dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location.Replace('\\', '/'));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(dir, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            return Run();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int Run()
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

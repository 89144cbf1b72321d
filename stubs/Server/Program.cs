// Stand-in for the public-resource trading centre's server, which can't be had here: its catalogue
// (key types, CA rules, plug-ins, trading systems, contacts, dictionaries, versions), the
// mutual-recognition records, SMS, seals, the subject database (ZTK), the mobile-certificate QR
// sessions and the files to download. JalteNor's app.config points ApiUrl, FileUrl and ZTKUrl here.
//
// Start: mono CenterServer.exe [--port N] [--data DIR]   (port also settable in data/settings.json)
using System;
using System.IO;
using System.Threading;

namespace Stubs.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataDir = null;
            int port = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[++i]);
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDir = args[++i];
                }
                else if (int.TryParse(args[i], out int p))
                {
                    port = p;
                }
                else
                {
                    Console.Error.WriteLine("usage: CenterServer.exe [--port N] [--data DIR]");
                    return 2;
                }
            }
            if (dataDir == null)
            {
                dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            }
            CenterServer server = new CenterServer(dataDir, port);
            server.Log = Console.Out;
            server.Start();
            Console.WriteLine("CenterServer listening on " + server.BaseUrl + "/ (files under " + server.FileUrl + "/, data in " + Path.GetFullPath(dataDir) + ")");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

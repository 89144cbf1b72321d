// Stand-in for the public-resource trading centre's server, which can't be had here: its catalogue
// (key types, CA rules, plug-ins, trading systems, contacts, dictionaries, versions), the
// mutual-recognition records, SMS, seals, the subject database (ZTK), the mobile-certificate QR
// sessions and the files to download. JalteNor's app.config points ApiUrl, FileUrl and ZTKUrl here.
//
// Start: mono CenterServer.exe   (port in data/settings.json)
using System;
using System.IO;
using System.Threading;

namespace Stubs.Server
{
    public static class Program
    {
        public static void Main()
        {
            string dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            CenterServer server = new CenterServer(dataDir, 0, true);
            server.Log = Console.Out;
            server.Start();
            Console.WriteLine("CenterServer listening on " + server.BaseUrl + "/ (files under " + server.FileUrl + "/, data in " + dataDir + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

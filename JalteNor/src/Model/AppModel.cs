/*
 * Holds one application entry as plain string properties: identity and display text, version and
 * size, download, setup and command strings, and local and uninstall paths, with no validation or
 * behavior of its own.
 */
namespace JalteNor.Model
{
    public class AppModel
    {
        public string appkey { get; set; }
        public string dllPath { get; set; }
        public string id { get; set; }

        public string name { get; set; }

        public string img { get; set; }

        public string version { get; set; }

        public string versionpath { get; set; }

        public string size { get; set; }

        public string memo { get; set; }

        public string downUrl { get; set; }

        public string setup { get; set; }

        public string command { get; set; }
        public string test { get; set; }
        public string type { get; set; }
        public string localpath { get; set; }
        public string uninstallpath { get; set; }
    }
}

/*
 * Descriptor of an installable item: display data, download and install paths, a hash, and two
 * integer fields, sort and zhushouid, with every other property a string.
 */
namespace JalteNor.Model
{
    public class PlugsModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string img { get; set; }
        public string version { get; set; }
        public string versionpath { get; set; }
        public string size { get; set; }
        public string memo { get; set; }
        public string downurl { get; set; }
        public string setup { get; set; }
        public string command { get; set; }
        public string test { get; set; }
        public string flag { get; set; }
        public string show { get; set; }
        /// <summary>
        /// sort defaults to 0, so entries that never set it tie with each other when ordered.
        /// </summary>
        public int sort { get; set; }
        public string type { get; set; }
        public string plugType { get; set; }
        public string localpath { get; set; }
        public string uninstallpath { get; set; }
        public string fileHash { get; set; }
        /// <summary>
        /// zhushouid is an int while ZhuShouEntity.zsid is a string, so matching the two needs a
        /// conversion.
        /// </summary>
        public int zhushouid { get; set; }
    }
}

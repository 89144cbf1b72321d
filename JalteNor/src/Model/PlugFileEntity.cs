/*
 * Record of one file linked to a plug entry by plugId, with its name, path, hash, version, type
 * and status kept as strings that start null.
 */
using JalteNor.Model;

namespace JalteNor.Model
{
    public class PlugFileEntity
    {
        public string plugId { get; set; }
        public string fileName { get; set; }
        public string filePath { get; set; }
        public string fileHash { get; set; }
        public string fileVersion { get; set; }
        public string fileType { get; set; }
        public string status { get; set; }
    }
}

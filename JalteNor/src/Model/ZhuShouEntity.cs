/*
 * Version record with an id, path, hash, update settings and flags, all strings. versionNo and
 * versionIn are text, so comparing them directly orders by character: "1.10" comes before "1.9".
 */
namespace JalteNor.Model
{
    public class ZhuShouEntity
    {
        public string zsid { get; set; }
        public string versionNo { get; set; }
        public string versionIn { get; set; }
        public string zsPath { get; set; }
        public string isUpdate { get; set; }
        public string updateType { get; set; }
        public string status { get; set; }
        public string delFlag { get; set; }
        public string fileHash { get; set; }
    }
}

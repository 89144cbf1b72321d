/*
 * Dictionary entry holding a code, label, value, type, display classes, a default flag and a
 * status, all as strings that start null.
 */
namespace JalteNor.Model
{
    public class DicModel
    {
        public DicModel() { }
        public string dictCode { get; set; }
        /// <summary>
        /// dictSort is text, so sorting on it compares characters: "10" comes before "9" unless it
        /// is parsed to a number first.
        /// </summary>
        public string dictSort { get; set; }
        public string dictLabel { get; set; }
        public string dictValue { get; set; }
        public string dictType { get; set; }
        public string cssClass { get; set; }
        public string listClass { get; set; }
        public string isDefault { get; set; }
        public string status { get; set; }
    }
}

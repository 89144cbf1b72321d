/*
 * Entry with an id, name, URL, openType, status and delFlag, all strings that start null; openType
 * and delFlag are free text, not enums or booleans.
 */
namespace JalteNor.Model
{
    public class JyxtModel
    {
        public JyxtModel() { }
        public string jyid { get; set; }
        public string jyName { get; set; }
        public string jyUrl { get; set; }
        public string openType { get; set; }
        public string status { get; set; }
        public string delFlag { get; set; }
    }
}

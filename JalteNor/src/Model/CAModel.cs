/*
 * Plain data holder for one certificate-related user record. Every property is a string with a
 * public getter and setter, and the empty constructor sets nothing, so all 32 properties start as
 * null. Date fields such as dogsender_date, operatedate, shr_date and sbr_date are kept as raw
 * text, with no parsing or format check. UpdateBodyCAModel holds two separate instances of this
 * type, one as query and one as body.
 */
namespace JalteNor.Model
{
    public class CAModel
    {
        public CAModel()
        {

        }
        public string userguid { get; set; }
        public string dognum { get; set; }
        public string username { get; set; }
        public string idcard { get; set; }
        public string mobilephone { get; set; }
        public string email { get; set; }
        /// <summary>
        /// The dogsender, shr and sbr groups each repeat a code, name and date triple. Nothing here
        /// ties the three together or checks that a name matches its code.
        /// </summary>
        public string dogsender_code { get; set; }
        public string dogsender_name { get; set; }
        public string dogsender_date { get; set; }
        public string dogsender_unit { get; set; }
        public string caname { get; set; }
        public string signcert { get; set; }
        public string certsubjectkeyid { get; set; }
        public string encryptiondognum { get; set; }
        public string enccert { get; set; }
        public string row_id { get; set; }
        public string rowguid { get; set; }
        public string yearflag { get; set; }
        public string operatedate { get; set; }
        public string operateusername { get; set; }
        public string belongxiaqucode { get; set; }
        public string data_source { get; set; }
        public string auditstatus { get; set; }
        public string pvi_guid { get; set; }
        public string shr_code { get; set; }
        public string shr_name { get; set; }
        public string shr_date { get; set; }
        public string sbr_code { get; set; }
        public string sbr_name { get; set; }
        public string sbr_date { get; set; }
        public string sbr_unitguid { get; set; }
        public string legal_code { get; set; }
    }
}

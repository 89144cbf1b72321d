/*
 * Request and record shapes for an update call and a lookup. UpdateBodyModel and UpdateBodyCAModel
 * each pair a query object with a body object of the same record type, HuiYuanInfoModel or
 * CAModel. Initializers create both halves, so they are never null unless replaced.
 * HuiyuanReqModel is a separate, smaller shape that carries a set of identifiers plus an apikey.
 */
namespace JalteNor.Model
{
    public class UpdateBodyModel
    {
        /// <summary>
        /// query and body are two distinct instances, so setting a field on one leaves the matching
        /// field on the other null; each must be filled on its own.
        /// </summary>
        public HuiYuanInfoModel query { get; set; } = new HuiYuanInfoModel() ;
        public HuiYuanInfoModel body { get; set; } = new HuiYuanInfoModel() ;
    }
    public class UpdateBodyCAModel
    {
        public CAModel query { get; set; } = new CAModel();
        public CAModel body { get; set; } = new CAModel();
    }
    public class HuiYuanInfoModel
    {
        /// <summary>
        /// Every property is a string that starts null. The four certificate fields reuse the names
        /// found in CAModel, so values can be copied between the two types by matching names.
        /// </summary>
        public string enccert { get; set; }
        public string encryptiondognum { get; set; }
        public string certsubjectkeyid { get; set; }
        public string signcert { get; set; }
        public string province_type { get; set; }
        public string remark { get; set; }
        public string userguid { get; set; }
        public string displayname { get; set; }
        public string usertype { get; set; }
        public string loginid { get; set; }
        public string passwd { get; set; }
        public string dognum { get; set; }
        public string eblnum { get; set; }
        public string statuscode { get; set; }
        public string dogtype { get; set; }
        /// <summary>
        /// dogsender_date and certyouxiaoqi are strings, not dates, so any range or expiry check
        /// needs the caller to parse them.
        /// </summary>
        public string dogsender_date { get; set; }
        public string devicenum { get; set; }
        public string certyouxiaoqi { get; set; }
        public string zhengshutype { get; set; }
        public string danweiguid { get; set; }
        public string legal_code { get; set; }
        public string rowguid { get; set; }
        public string row_id { get; set; }
        public string yearflag { get; set; }
        public string operatedate { get; set; }
        public string operateusername { get; set; }
        public string belongxiaqucode { get; set; }
        public string data_source { get; set; }
        public string auditstatus { get; set; }
        public string danweiname { get; set; }
        public string caname { get; set; }
        public string bidder_code_type { get; set; }
        public string is_buma { get; set; }
        public string phone_number { get; set; }
        public string publickey_algorithm { get; set; }
        public string signature_unit { get; set; }
        public string authority_unit { get; set; }
    }
    public class HuiyuanReqModel
    {
        public string dognum { get; set; }
        public string danweiguid { get; set; }
        public string legal_code { get; set; }
        public string phone_number { get; set; }
        public string apikey { get; set; }
    }

}

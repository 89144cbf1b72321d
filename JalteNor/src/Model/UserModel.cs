/*
 * Shapes for user queries and results. UserReqModel carries filter fields and paging for a lookup,
 * UserDwModel is one organisation row, and UserPersonModel is one person. UserModel combines a
 * name and code with an organisation from each of two sources and a person entry. Nothing here
 * enforces which parts of UserModel are filled, and each reference starts null.
 */
using System;

namespace JalteNor.Model
{
    public class UserReqModel
    {
        public string apikey { get; set; }
        public String legal_name { get; set; }
        public String danweiguid { get; set; }
        public string legal_code { get; set; }
        public string bidder_code_type { get; set; }
        public String legal_role { get; set; }
        public String legal_contact_phone { get; set; }
        /// <summary>
        /// page and page_size are strings, so any number they stand for has to be parsed from them,
        /// and an empty or non-numeric value is not rejected here.
        /// </summary>
        public String page { get; set; }
        public String page_size { get; set; }
    }
    public class UserDwModel
    {
        public string DANWEIGUID { get; set; }
        public string LEGAL_NAME { get; set; }
        public string BIDDER_CODE_TYPE { get; set; }
        public string LEGAL_CODE { get; set; }
        public string LEGAL_ROLE { get; set; }
        public string REGISTER_PROVINCE { get; set; }
        public string REGISTER_CITY { get; set; }
        /// <summary>
        /// UserDwModel spells REGIST_ADDRESS and ESTDATE where MyLegalModel uses REGISTER_ADDRESS
        /// and EST_DATE, so copying between the two by property name misses those fields.
        /// </summary>
        public string REGIST_ADDRESS { get; set; }
        public string BUSINESS_ADDRESS { get; set; }
        public string LEGAL_REPRESENT { get; set; }
        public string CREDIT_RATE { get; set; }
        public String ESTDATE { get; set; }
        public string LEGAL_TYPE { get; set; }
        public string BASIC_BANK { get; set; }
        public string BASIC_BRANCH_BANK { get; set; }
        public string BASIC_ACCOUNT_NO { get; set; }
        public string BASIC_ACCOUNT_NAME { get; set; }
        public string LEGAL_CONTACT { get; set; }
        public string LEGAL_CONTACT_PHONE { get; set; }
        public string LEGAL_EMAIL { get; set; }
        public string LEGAL_CONTACT_ADDRESS { get; set; }
        /// <summary>
        /// DATA_COUNT sits on each row as a string rather than on the request or on a wrapper.
        /// </summary>
        public string DATA_COUNT { get; set; }
    }

    public class UserPersonModel
    {

        public string userName { get; set; }
        public string phone { get; set; }
        public string idCard { get; set; }
        public string danweiguid { get; set; }
        public string danweiname { get; set; }
    }
    public class UserModel
    {
        public string username { get; set; }
        public string usercode { get; set; }
        public UserDwModel userDw { get; set; }
        /// <summary>
        /// userZTKDw holds a MyLegalModel, which can in turn carry certificate details through its
        /// certModel.
        /// </summary>
        public MyLegalModel userZTKDw { get; set; }
        public UserPersonModel userPerson { get; set; }
        public string usertype { get; set; }
    }
}

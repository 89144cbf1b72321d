/*
 * Organisation profile and its certificate record. MyLegalModel holds identity, registration,
 * representative, contact, licence and bookkeeping fields, and links one MyCertInfoModel through
 * certModel, which starts null. Every other property in both types is a string, including dates,
 * amounts, counts and yes-or-no flags, so no value is parsed or checked when it is set. UserModel
 * reaches this type through its userZTKDw property.
 */
using System;

namespace JalteNor.Model
{
    public class MyLegalModel
    {
        public string PID { get; set; }
        public string LEGAL_NAME { get; set; }
        public string ENGLISH_NAME { get; set; }
        public string LEGAL_CODE { get; set; }
        public string DUNS_CODE { get; set; }
        public string LEGAL_ROLE { get; set; }
        public string BIDDER_CODE_TYPE { get; set; }
        public string LEGAL_SORT { get; set; }
        public string LEGAL_TYPE { get; set; }
        public string LEGAL_INDUSTRY { get; set; }
        public string COUNTRY_REGION { get; set; }
        public string REGION_CODE { get; set; }
        public string REGISTER_PROVINCE { get; set; }
        public string REGISTER_CITY { get; set; }
        public string REGISTER_ADDRESS { get; set; }
        public string REG_CAPITAL_TYPE { get; set; }
        /// <summary>
        /// REG_CAPITAL is text, so summing or comparing capital needs parsing first.
        /// REG_CAP_CURRENCY and REG_UNIT are separate strings kept beside it, with nothing tying
        /// them together.
        /// </summary>
        public string REG_CAPITAL { get; set; }
        public string REG_CAP_CURRENCY { get; set; }
        public string REG_UNIT { get; set; }
        public string REG_UNIT_NAME { get; set; }
        public string LEGAL_REPRESENT { get; set; }
        public string LEGAL_IDCARD_TYPE { get; set; }
        public string LEGAL_IDCARD_NUM { get; set; }
        public string PROFESSIONAL { get; set; }
        public string REPRESENT_PHONE { get; set; }
        public string REPRESENT_JOB { get; set; }
        public string LEGAL_CONTACT { get; set; }
        public string LEGAL_CONTACT_PHONE { get; set; }

        public string LEGAL_ADDRESS { get; set; }
        public string LEGAL_JOB { get; set; }
        public string BUSINESS_ADDRESS { get; set; }
        public string TEC_DIRECTOR { get; set; }
        public string TEC_DIRECTOR_JOB { get; set; }
        public string TEC_DIRECTOR_PHONE { get; set; }
        public string LEGAL_EMAIL { get; set; }
        public string FAX { get; set; }
        public string POSTAL_CODE { get; set; }
        /// <summary>
        /// The date fields here are strings, so ordering them as text is correct only when every
        /// value uses one fixed-width format; otherwise "9" sorts after "10".
        /// </summary>
        public string EST_DATE { get; set; }
        public string APPROVAL_DATE { get; set; }
        public string VALIDITY_DATE { get; set; }
        public string LICENSE_END_DATE { get; set; }
        public string CREDIT_RATE { get; set; }
        public string  REGISTRATION_AUTHORITY { get; set; }
        public String ENUM_REG_TYPE { get; set; }
        public String MAIN_BUSINESS { get; set; }
        public String SCOPE { get; set; }
        public String WEBSITE { get; set; }
        public String COMPANY_PROFILE { get; set; }
        /// <summary>
        /// EMPLOYEES_NUM is text, and IS_SME, IS_BRANCH and IS_CHANGE are text flags rather than
        /// booleans, so this type does not define their accepted values.
        /// </summary>
        public String EMPLOYEES_NUM { get; set; }
        public String IS_SME { get; set; }
        public String IS_BRANCH { get; set; }
        /// <summary>
        /// HEAD_QUARTERS_LEGALNAME and HEAD_QUARTERS_LEGALCODE are plain strings, not a link to
        /// another MyLegalModel.
        /// </summary>
        public String HEAD_QUARTERS_LEGALNAME { get; set; }
        public String HEAD_QUARTERS_LEGALCODE { get; set; }
        public String RECORD_TIME { get; set; }
        public String IS_CHANGE { get; set; }
        public String CHANGE_TIME { get; set; }
        public String DATA_SOURCE { get; set; }
        public String REMARKS { get; set; }
        public String DATA_TIMESTAMP { get; set; }
        public String EXTRA { get; set; }
        public MyCertInfoModel certModel { get; set; }
    }
    public class MyCertInfoModel
    {
        public string PID { get; set; }
        public string CERT_THEME { get; set; }
        public string CERT_THEME_CODE { get; set; }
        public string THEME_ROLE { get; set; }
        public string SERIAL_NUMBER { get; set; }
         /// <summary>
         /// HARD_WARE_KEY and SERIAL_NUMBER are plain strings with no format check.
         /// </summary>
         public string HARD_WARE_KEY { get; set; }
        /// <summary>
        /// CERT_FROM_TIME and CERT_TO_TIME are strings, so a validity test has to parse them before
        /// comparing them with the current time.
        /// </summary>
        public string CERT_FROM_TIME { get; set; }
        public string CERT_TO_TIME { get; set; }
        public string CERT_STATE { get; set; }
        public string CERT_TYPE { get; set; }
        public string CERT_ORG { get; set; }
        public string CERT_OWNER { get; set; }
        public string OWNER_IDCARD { get; set; }
        public string OWNER_PHONE { get; set; }
    }
}

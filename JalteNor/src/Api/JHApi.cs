/*
 * Wraps a remote HTTP service for login lookups, member-unit binding, CA lock records and seal
 * records behind static methods that each return a result instead of throwing. Each remote call
 * follows one pattern: build a body (a Hashtable or a model), serialize it to JSON, sign that JSON
 * with AppHelper.HMACSHA1Text and AppHelper.appsecret, send it through HttpWebJHHelper.GetReqData
 * with AppHelper.appkeyid, and deserialize the reply into the matching RetEntity. Exceptions
 * become code "500" carrying the exception message. The list builders GetUserList, GetDwList,
 * GetPersonList and GetZTKDwList sit on top of the raw lookups and merge their rows into UserModel
 * entries tagged by usertype, answering "200" with data or "440" when nothing was found.
 */
using GGZYCryptLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JalteNor.Model;
using JalteNor.Utilities;

namespace JalteNor.Api
{
    /// <summary>
    /// Holds no state: every member is static and depends only on its arguments, AppHelper's key
    /// and secret, and, for the methods that prepend it, Program.configEntity.ApiUrl.
    /// </summary>
    public class JHApi
    {
        #region 发送验证码
        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <returns></returns>
        public static RetEntity<object> SendYzm(string tel, string yzmStr)
        {
            // Starts as an empty entity, so a null deserialization result or a caught exception
            // still returns an object; this method never returns null.
            RetEntity<object> retEntity = new RetEntity<object>();
            try
            {
                // The code in yzmStr is embedded in a fixed message text, and tel goes out
                // unchanged as DestinationAddresses, so any formatting of the number must happen
                // before the call.
                string data = "您的验证码" + yzmStr + "，该验证码1分钟内有效，请勿泄漏于他人！";
                Hashtable bodyParam = new Hashtable();
                bodyParam.Add("DestinationAddresses", tel);
                bodyParam.Add("Message", data);
                string sendUrl = "/dev-api/hlht/msg/send";
                // The signature is computed over the same JSON that is sent on the next line; both
                // serializations read the same unchanged Hashtable, so they yield the same text.
                // Changing the body between signing and sending would make them differ.
                string Sign = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(bodyParam), AppHelper.appsecret);
                // The path is passed without Program.configEntity.ApiUrl in front, unlike the
                // lookup methods further down.
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, JsonConvert.SerializeObject(bodyParam), "post", AppHelper.appkeyid, Sign);
                // A reply that deserializes to null, such as a JSON null body, leaves the empty
                // default in place; a malformed reply throws and is handled in the catch.
                retEntity = JsonConvert.DeserializeObject<RetEntity<object>>(retstr) ?? retEntity;

            }
            catch (Exception ex)
            {

                // Code "500" marks a local failure such as a network, signing or parsing error;
                // GetUserList and GetDwList test for exactly this value to stop early.
                retEntity.code = "500";
                retEntity.msg = ex.Message;
                // The full exception object is logged here, while the lookup methods log only its
                // message with a label.
                LogHelper.WriteLog(ex.Message, ex);
            }
            return retEntity;
        }
        #endregion
        #region 获取用户和单位列表

        /// <summary>
        /// 获取用户登录列表
        /// </summary>
        /// <param name="tel">联系电话</param>
        /// <returns></returns>
        public static RetEntity<List<UserModel>> GetUserList(string tel)
        {
            // Both lookups run before either result is checked, so every call costs two remote
            // requests even when the first one fails.
            RetEntity<List<UserModel>> retEntity = new RetEntity<List<UserModel>>();
            RetEntity<List<UserDwModel>> dwRe = JHApi.GetDwUserList(tel);
            RetEntity<List<UserPersonModel>> personRe = JHApi.GetPersonUserList(tel);
            // Only a unit-lookup failure aborts. An error from the person lookup is not reported
            // and just contributes no rows; a unit code other than "500" and "200", or "200" with
            // null data, also contributes nothing and the method continues.
            if (dwRe.code == "500") //异常直接返回异常
            {
                retEntity.code = "500";
                retEntity.msg = dwRe.msg;
                return retEntity;
            }
            List<UserModel> userLists = new List<UserModel>();
            if (dwRe.code == "200" && dwRe.data != null)
            {
                foreach (UserDwModel item in dwRe.data)
                {
                    // Unit rows are tagged usertype "1" and keyed by LEGAL_CODE and LEGAL_NAME,
                    // with the whole record kept in userDw.
                    userLists.Add(new UserModel { usercode = item.LEGAL_CODE, username = item.LEGAL_NAME, userDw = item, usertype = "1" });
                }
            }
            if (personRe.code == "200" && personRe.data != null)
            {
                foreach (UserPersonModel item in personRe.data)
                {
                    // Person rows are tagged "2" and keyed by idCard and userName. Example: two
                    // unit rows and one person row give three entries, units first, and code
                    // "200".
                    userLists.Add(new UserModel { usercode = item.idCard, username = item.userName, userPerson = item, usertype = "2" });
                }
            }
            if (userLists.Count > 0)
            {
                retEntity.code = "200";
                retEntity.data = userLists;
            }
            else
            {
                // "440" means no entry was produced, whether the lookups found nothing or the
                // person lookup failed quietly; data stays null and msg is not set here.
                retEntity.code = "440";

            }
            return retEntity;
        }
        /// <summary>
        /// 获取单位法人登录列表LEGAL_CODE
        /// </summary>
        /// <param name="LEGAL_CODE">就是LEGAL_CODE</param>
        /// <returns></returns>
        public static RetEntity<List<UserModel>> GetDwList(string LEGAL_CODE)
        {
            RetEntity<List<UserModel>> retEntity = new RetEntity<List<UserModel>>();
            // Same flow as GetUserList but keyed by legal code and with units only, so a
            // successful result holds only usertype "1" entries.
            RetEntity<List<UserDwModel>> dwRe = JHApi.GetDwUserListByCode(LEGAL_CODE);
            if (dwRe.code == "500") //异常直接返回异常
            {
                retEntity.code = "500";
                retEntity.msg = dwRe.msg;
                return retEntity;
            }
            List<UserModel> userLists = new List<UserModel>();
            if (dwRe.code == "200" && dwRe.data != null)
            {
                foreach (UserDwModel item in dwRe.data)
                {
                    userLists.Add(new UserModel { usercode = item.LEGAL_CODE, username = item.LEGAL_NAME, userDw = item, usertype = "1" });
                }
            }

            if (userLists.Count > 0)
            {
                retEntity.code = "200";
                retEntity.data = userLists;
            }
            else
            {
                // An empty unit list yields "440", distinct from the "500" returned above, so
                // callers can tell no match from an error.
                retEntity.code = "440";

            }
            return retEntity;
        }
        #endregion
        #region 最高院
        /// <summary>
        /// Builds at most one entry, from the legal-person record returned by
        /// ZTKHelper.GetLegalModel, tagged usertype "3".
        /// </summary>
        public static RetEntity<List<UserModel>> GetZTKDwList()
        {
            RetEntity<List<UserModel>> retEntity = new RetEntity<List<UserModel>>();
            ZTKHelper ztkHelper = new ZTKHelper();
            RetEntity<MyLegalModel> retLegal = ztkHelper.GetLegalModel();
            List<UserModel> userLists = new List<UserModel>();
            // Any code other than "200" from the helper is passed through with its message, so
            // this method can return codes besides "200", "440" and "500".
            if (retLegal.code != "200")
            {
                retEntity.code = retLegal.code;
                retEntity.msg = retLegal.msg;
                return retEntity;
            }
            if (retLegal.code == "200")
            {
                MyLegalModel item = retLegal.data;
                // The entry is added only when certModel is present; a record without it ends as
                // "440", the same as having no record.
                if (item.certModel != null)
                {
                    userLists.Add(new UserModel { usercode = item.LEGAL_CODE, username = item.LEGAL_NAME, userZTKDw = item, usertype = "3" });
                }
            }



            if (userLists.Count > 0)
            {
                retEntity.code = "200";
                retEntity.data = userLists;
            }
            else
            {
                retEntity.code = "440";

            }
            return retEntity;
        }
        #endregion
        /// <summary>
        /// 获取个人账号列表
        /// </summary>
        /// <param name="tel"></param>
        /// <returns></returns>
        public static RetEntity<List<UserModel>> GetPersonList(string tel)
        {
            RetEntity<List<UserModel>> retEntity = new RetEntity<List<UserModel>>();
            // Unlike GetUserList there is no "500" check: a failed person lookup ends as "440" and
            // its message is dropped.
            RetEntity<List<UserPersonModel>> re = JHApi.GetPersonUserList(tel);
            List<UserModel> userLists = new List<UserModel>();
            if (re.code == "200" && re.data != null)
            {
                foreach (UserPersonModel item in re.data)
                {
                    userLists.Add(new UserModel { usercode = item.idCard, username = item.userName, userPerson = item, usertype = "2" });
                }
            }

            if (userLists.Count > 0)
            {
                retEntity.code = "200";
                retEntity.data = userLists;
            }
            else
            {
                retEntity.code = "440";

            }
            return retEntity;
        }
        #region 获取具体登录用户需要的数据的方法
        /// <summary>
        /// 单位LEGAL_code
        /// </summary>
        /// <param name="LEGAL_CODE"></param>
        /// <returns></returns>
        public static RetEntity<List<UserDwModel>> GetDwUserListByCode(string LEGAL_CODE)
        {
            RetEntity<List<UserDwModel>> retEntity = new RetEntity<List<UserDwModel>>();
            try
            {
                Hashtable bodyParam = new Hashtable();
                // Requests page 1 with page_size 100 and bidder_code_type "2"; no further pages
                // are requested here.
                bodyParam.Add("page", "1");
                bodyParam.Add("bidder_code_type", "2");
                bodyParam.Add("page_size", "100");
                // The filter is legal_code, where GetDwUserList filters the same endpoint by
                // legal_contact_phone.
                bodyParam.Add("legal_code", LEGAL_CODE);
                string sendUrl = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/legalperson";
                string Sign = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(bodyParam), AppHelper.appsecret);
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, JsonConvert.SerializeObject(bodyParam), "post", AppHelper.appkeyid, Sign);
                // The raw reply is logged before parsing, so it is recorded even when
                // deserialization throws.
                LogHelper.WriteLog( "GetDwUserListByCode",retstr);
                retEntity = JsonConvert.DeserializeObject<RetEntity<List<UserDwModel>>>(retstr) ?? retEntity;
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetDwUserList");
            }
            return retEntity;
        }

        public static RetEntity<List<UserDwModel>> GetDwUserList(string tel)
        {
            RetEntity<List<UserDwModel>> retEntity = new RetEntity<List<UserDwModel>>();
            try
            {
                Hashtable bodyParam = new Hashtable();
                bodyParam.Add("page", "1");
                bodyParam.Add("bidder_code_type", "2");
                bodyParam.Add("page_size", "100");
                // Same request as GetDwUserListByCode except that the phone number selects the
                // units, through legal_contact_phone.
                bodyParam.Add("legal_contact_phone", tel);
                string Sign = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(bodyParam), AppHelper.appsecret);
                string sendUrl = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/legalperson";
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, JsonConvert.SerializeObject(bodyParam), "post", AppHelper.appkeyid, Sign);
                retEntity = JsonConvert.DeserializeObject<RetEntity<List<UserDwModel>>>(retstr) ?? retEntity;
                // Here the reply is logged only after a successful parse; a parse failure logs
                // just the exception message.
                LogHelper.WriteLog( "GetDwUserList",retstr);


            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetDwUserList");
            }
            return retEntity;
        }
        public static RetEntity<List<UserPersonModel>> GetPersonUserList(string tel)
        {
            RetEntity<List<UserPersonModel>> retEntity = new RetEntity<List<UserPersonModel>>();
            try
            {
                Hashtable bodyParam = new Hashtable();
                // The person lookup sends only tel, with no paging fields, to a different endpoint
                // from the unit lookups.
                bodyParam.Add("tel", tel);
                string Sign = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(bodyParam), AppHelper.appsecret);
                string sendUrl = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/center/user";
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, JsonConvert.SerializeObject(bodyParam), "post", AppHelper.appkeyid, Sign);
                retEntity = JsonConvert.DeserializeObject<RetEntity<List<UserPersonModel>>>(retstr) ?? retEntity;
                LogHelper.WriteLog( "GetPersonUserList",retstr);

            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetPersonUserList");
            }
            return retEntity;
        }
        #endregion
        /// <summary>
        /// Looks up member records for a legal code, optionally narrowed to one lock number.
        /// </summary>
        public static RetEntity<List<HuiYuanInfoModel>> GetHuiYuanListByCode(string legal_code, string dognum)
        {
            RetEntity<List<HuiYuanInfoModel>> retEntity = new RetEntity<List<HuiYuanInfoModel>>();
            try
            {
                Hashtable bodyParam = new Hashtable();
                bodyParam.Add("page", "1");
                // Only the first page of up to 10 member records is requested.
                bodyParam.Add("page_size", "10");
                bodyParam.Add("legal_code", legal_code);
                // dognum is sent only when non-empty, so null and "" both omit the key and the
                // query is filtered by legal_code alone.
                if (!string.IsNullOrEmpty(dognum))
                {
                    bodyParam.Add("dognum", dognum);

                }
     
                string Sign = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(bodyParam), AppHelper.appsecret);
                string sendUrl = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/huiyuanuser";
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, JsonConvert.SerializeObject(bodyParam), "post", AppHelper.appkeyid, Sign);
                retEntity = JsonConvert.DeserializeObject<RetEntity<List<HuiYuanInfoModel>>>(retstr) ?? retEntity;
                LogHelper.WriteLog( "GetHuiYuanListByCode",retstr);
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetHuiYuanList");
            }
            return retEntity;
        }
        /// <summary>
        /// usertype uses the same values the list builders assign: "1" for unit, "2" for person,
        /// "3" for the ZTK entry.
        /// </summary>
        public static RetEntity<List<HuiYuanInfoModel>> GetHuiYuanList(string danweiguid,string usertype)
        {
            RetEntity<List<HuiYuanInfoModel>> retEntity = new RetEntity<List<HuiYuanInfoModel>>();
            try
            {
                Hashtable bodyParam = new Hashtable();
                bodyParam.Add("page", "1");
                
                bodyParam.Add("page_size", "10");
                // "1" and "3" send the argument as danweiguid; every other value, including "2"
                // and null, sends it as legal_code, so the same parameter means different things
                // per type.
                if(usertype == "1" || usertype == "3")
                {
                    bodyParam.Add("danweiguid", danweiguid);
                }
                else
                {
                    bodyParam.Add("legal_code", danweiguid);
                }


                string Sign = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(bodyParam), AppHelper.appsecret);
                string sendUrl = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/huiyuanuser";
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, JsonConvert.SerializeObject(bodyParam), "post", AppHelper.appkeyid, Sign);
                retEntity = JsonConvert.DeserializeObject<RetEntity<List<HuiYuanInfoModel>>>(retstr) ?? retEntity;
                LogHelper.WriteLog( "GetHuiYuanList",retstr);
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetHuiYuanList");
            }
            return retEntity;
        }
        /// <summary>
        /// Checks whether a member record exists for this legal code and lock number with
        /// auditstatus "3".
        /// </summary>
        public static bool IsExsitHuiYuan(string legal_code, string dognum)
        {
            // Returns a plain bool, so an error, a non-"200" reply and an empty result all read as
            // false.
            bool exists = false;
            RetEntity<List<HuiYuanInfoModel>> retEntity = new RetEntity<List<HuiYuanInfoModel>>();
            try
            {
                Hashtable bodyParam = new Hashtable();
                bodyParam.Add("page", "1");
                bodyParam.Add("page_size", "10");
                bodyParam.Add("legal_code", legal_code);
                // dognum is added even when null or empty, unlike GetHuiYuanListByCode, so the key
                // is always present in the signed body.
                bodyParam.Add("dognum", dognum);
               
                string Sign = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(bodyParam), AppHelper.appsecret);
                string sendUrl = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/huiyuanuser";
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, JsonConvert.SerializeObject(bodyParam), "post", AppHelper.appkeyid, Sign);
                retEntity = JsonConvert.DeserializeObject<RetEntity<List<HuiYuanInfoModel>>>(retstr) ?? retEntity;
                // True only when the call returned "200" and at least one record has auditstatus
                // "3"; any exception in this block, including one from reading data, ends in
                // false.
                if (retEntity.code == "200" && retEntity.data.Where(u => u.auditstatus == "3").ToList().Count() > 0)
                {
                    exists = true;
                }
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "IsExsitHuiYuan");
            }
            return exists;
        }
        #region 会员
        /// <summary>
        /// 添加绑定会员单位
        /// </summary>
        /// <param name="infoModel"></param>
        /// <returns></returns>
        public static RetEntity<int> AddHuiYuan(HuiYuanInfoModel infoModel)
        {
            RetEntity<int> retEntity = new RetEntity<int>();
            try
            {

                // The model is serialized once, and that single string is both signed and sent, so
                // the body matches the signature exactly.
                string jsonStr = JsonConvert.SerializeObject(infoModel);
                string Sign = AppHelper.HMACSHA1Text(jsonStr, AppHelper.appsecret);
                // Insert goes as POST to a path without the ApiUrl prefix.
                string apiurl = "/dev-api/hlht/jh/huiyuanuser/insert";

                string retstr = HttpWebJHHelper.GetReqData(apiurl, jsonStr, "post", AppHelper.appkeyid, Sign);
                // data is an int; if the reply deserializes to null it stays at its default of 0,
                // with no code set.
                retEntity = JsonConvert.DeserializeObject<RetEntity<int>>(retstr) ?? retEntity;
                LogHelper.WriteLog( "AddHuiYuan",retstr);
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, ex);
            }
            return retEntity;
        }
        /// <summary>
        /// 修改绑定会员单位
        /// </summary>
        /// <param name="infoModel"></param>
        /// <returns></returns>
        public static RetEntity<int> UpdateHuiYuan(UpdateBodyModel infoModel)
        {
            RetEntity<int> retEntity = new RetEntity<int>();
            try
            {

                string jsonStr = JsonConvert.SerializeObject(infoModel);
                string Sign = AppHelper.HMACSHA1Text(jsonStr, AppHelper.appsecret);
                string apiurl = "/dev-api/hlht/jh/huiyuanuser/update";

                // Updates use "put"; the other calls in this class use "post".
                string retstr = HttpWebJHHelper.GetReqData(apiurl, jsonStr, "put", AppHelper.appkeyid, Sign);
                retEntity = JsonConvert.DeserializeObject<RetEntity<int>>(retstr) ?? retEntity;
                LogHelper.WriteLog("UpdateHuiYuan", retstr);
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, ex);
            }
            return retEntity;
        }
        #endregion

        #region CA锁
        /// <summary>
        /// 获取CA锁列表
        /// </summary>
        /// <param name="infoModel">会员信息，使用锁号和单位编号</param>
        /// <returns></returns>
        public static RetEntity<List<CAModel>> GetCAList(HuiYuanInfoModel infoModel)
        {
            RetEntity<List<CAModel>> retEntity = new RetEntity<List<CAModel>>();
            try
            {
                Hashtable bodyParam = new Hashtable();
                // The lock number and legal code are read from the model; a null infoModel throws
                // here and comes back as "500".
                bodyParam.Add("dognum", infoModel.dognum);
                bodyParam.Add("legal_code", infoModel.legal_code);
                string Sign = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(bodyParam), AppHelper.appsecret);
                // CA records are looked up with ApiUrl prepended, while insert and update below
                // use bare paths.
                string sendUrl = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/exca";
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, JsonConvert.SerializeObject(bodyParam), "post", AppHelper.appkeyid, Sign);
                retEntity = JsonConvert.DeserializeObject<RetEntity<List<CAModel>>>(retstr) ?? retEntity;
                LogHelper.WriteLog( "GetCAList",retstr);
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetCAList");
            }
            return retEntity;
        }
        /// <summary>
        /// 添加CA
        /// </summary>
        /// <param name="infoModel"></param>
        /// <returns></returns>
        public static RetEntity<int> AddCA(CAModel infoModel)
        {
            RetEntity<int> retEntity = new RetEntity<int>();
            try
            {

                // Signed and sent as one string, like AddHuiYuan, so the signature covers the
                // whole model.
                string jsonStr = JsonConvert.SerializeObject(infoModel);
                string Sign = AppHelper.HMACSHA1Text(jsonStr, AppHelper.appsecret);
                string apiurl = "/dev-api/hlht/jh/exca/insert";

                string retstr = HttpWebJHHelper.GetReqData(apiurl, jsonStr, "post", AppHelper.appkeyid, Sign);
                retEntity = JsonConvert.DeserializeObject<RetEntity<int>>(retstr) ?? retEntity;
                LogHelper.WriteLog( "AddCA",retstr);
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, ex);
            }
            return retEntity;
        }
        /// <summary>
        /// 修改CA
        /// </summary>
        /// <param name="infoModel"></param>
        /// <returns></returns>
        public static RetEntity<int> UpdateCA(UpdateBodyCAModel infoModel)
        {
            RetEntity<int> retEntity = new RetEntity<int>();
            try
            {

                string jsonStr = JsonConvert.SerializeObject(infoModel);
                string Sign = AppHelper.HMACSHA1Text(jsonStr, AppHelper.appsecret);
                string apiurl = "/dev-api/hlht/jh/exca/update";

                // Sent as "put", matching UpdateHuiYuan.
                string retstr = HttpWebJHHelper.GetReqData(apiurl, jsonStr, "put", AppHelper.appkeyid, Sign);
                retEntity = JsonConvert.DeserializeObject<RetEntity<int>>(retstr) ?? retEntity;
                LogHelper.WriteLog( "UpdateCA",retstr);
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, ex);
            }
            return retEntity;
        }
        #endregion
        #region 院章相关
        /// <summary>
        /// 根据锁的编号查询绑定过的院章
        /// </summary>
        /// <param name="keySn"></param>
        /// <returns></returns>
        public static RetEntity<SealResModel<List<SealInfoVo>>> ListByKeySn(string keySn)
        {
            RetEntity<SealResModel<List<SealInfoVo>>> retEntity = new RetEntity<SealResModel<List<SealInfoVo>>>();
            try
            {

                string sendUrl = "/dev-api/hlht/jg/listByKeySn";
                // keySn is wrapped in a new SealReqModel and the whole model is serialized, so
                // whatever other members it serializes go out at their default values.
                SealReqModel sealReqModel = new SealReqModel();
                sealReqModel.keySn = keySn;
                string jsonStr = JsonConvert.SerializeObject(sealReqModel);
                string Sign = AppHelper.HMACSHA1Text(jsonStr, AppHelper.appsecret);
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, jsonStr, "post", AppHelper.appkeyid, Sign);
                // Logged before parsing, so the raw seal list is kept even if its nested shape
                // fails to deserialize.
                LogHelper.WriteLog( "ListByKeySn",retstr);
                // The reply is wrapped twice: RetEntity around a SealResModel that holds the list
                // of SealInfoVo.
                retEntity = JsonConvert.DeserializeObject<RetEntity<SealResModel<List<SealInfoVo>>>>(retstr) ?? retEntity;
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, ex);
            }
            return retEntity;
        }
        /// <summary>
        /// 添加印章
        /// </summary>
        /// <param name="infoModel"></param>
        /// <returns></returns>
        public static RetEntity<SealResModel<SealReqModel>> AddSeal(SealReqModel infoModel)
        {
            RetEntity<SealResModel<SealReqModel>> retEntity = new RetEntity<SealResModel<SealReqModel>>();
            try
            {

                // The caller's model is sent as is; every field the endpoint needs must be set
                // before this call.
                string jsonStr = JsonConvert.SerializeObject(infoModel);

                string sendUrl = "/dev-api//hlht/jg/addAndMakeGmSeals";

                string Sign = AppHelper.HMACSHA1Text(jsonStr, AppHelper.appsecret);
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, jsonStr, "post", AppHelper.appkeyid, Sign);
                LogHelper.WriteLog( "AddSeal",retstr);
                // The reply carries a SealReqModel inside SealResModel rather than a plain count.
                retEntity = JsonConvert.DeserializeObject<RetEntity<SealResModel<SealReqModel>>>(retstr) ?? retEntity;
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, ex);
            }
            return retEntity;
        }
        /// <summary>
        /// 删除印章
        /// </summary>
        /// <param name="infoModel"></param>
        /// <returns></returns>
        public static RetEntity<SealResModel<object>> DelSeal(SealReqModel infoModel)
        {
            RetEntity<SealResModel<object>> retEntity = new RetEntity<SealResModel<object>>();
            try
            {

                string jsonStr = JsonConvert.SerializeObject(infoModel);

                // Deletion is a POST carrying the full SealReqModel to the deleteUser path, so
                // whatever identifies the seal must already be set in infoModel.
                string sendUrl = "/dev-api//hlht/jg/deleteUser";
                string Sign = AppHelper.HMACSHA1Text(jsonStr, AppHelper.appsecret);
                string retstr = HttpWebJHHelper.GetReqData(sendUrl, jsonStr, "post", AppHelper.appkeyid, Sign);
                LogHelper.WriteLog( "DelSeal",retstr);
                // The payload type is object, so callers can rely only on the codes and messages
                // of the two wrappers.
                retEntity = JsonConvert.DeserializeObject<RetEntity<SealResModel<object>>>(retstr) ?? retEntity;
            }
            catch (Exception ex)
            {

                retEntity.code = "500";
                retEntity.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, ex);
            }
            return retEntity;
        }
        #endregion
    }
}

/*
 * Talks to the service at Program.configEntity.ZTKUrl with a signed token. GetToken signs the
 * current timestamp through GGZY_CrypyAPI and posts it to /client/v1/token; GetLegalModel takes a
 * token, fetches the legal entities, then calls GetMyCertInfoModel with the same token and
 * attaches the certificate data. Errors are logged and become a null token or a message on the
 * returned RetEntity instead of being thrown.
 */
using System;
using Newtonsoft.Json;
using JalteNor.Model;
using GGZY_CrypyAPILib;

namespace JalteNor.Utilities
{
    public class ZTKHelper
    {
        GGZY_CrypyAPI crypyAPI = new GGZY_CrypyAPI();
        /// <summary>
        /// Read once per instance, so a changed ZTKUrl affects only helpers created afterwards.
        /// </summary>
        String baseUrl = Program.configEntity.ZTKUrl; 
        public ResToken GetToken()
        {
            ResToken model = new ResToken();
            try
            {
                ReqToken reqModel = new ReqToken();
                ReqSignInfo signInfo = new ReqSignInfo();
                DateTimeOffset now = DateTimeOffset.Now;
                String randStr = now.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
                signInfo.signData = randStr;
                // The same timestamp string is sent as signData and signed; cert and sign are
                // filled only when signing succeeds, otherwise the request carries just signData
                // and hardwareKey.
                Boolean isSign = crypyAPI.GGZY_PKCS1(randStr);
                signInfo.hardwareKey = crypyAPI.GGZY_GetKeySN();
                if (isSign)
                {
                     signInfo.cert = crypyAPI.GGZY_GetSignCert();
                     signInfo.sign = crypyAPI.GGZY_GetSignData();
                }
                reqModel.signInfo = signInfo;
                String Url = baseUrl + "/client/v1/token";
                String result = HttpWebHelper.GetZTKReqData(Url, JsonConvert.SerializeObject(reqModel), "post","");
                model = JsonConvert.DeserializeObject<ResToken>(result);
                return model;
            }
            catch (Exception ex)
            {
                // Any failure yields null, which GetLegalModel checks before using the token.
                model = null;
                LogHelper.WriteLog(ex.Message,ex);
                return model;
            }
        }

        public RetEntity<MyLegalModel> GetLegalModel()
        {
            RetEntity<MyLegalModel> respon = new RetEntity<MyLegalModel>();
            try
            {
                ResToken token = this.GetToken();
                if (token==null)
                {
                    respon.msg = "访问主体库服务器异常，请稍后再试";
                    return respon;
                }
                if (token.token == null)
                {
                    respon.msg = "访问主体库服务器异常，请稍后再试";
                    return respon;
                }
                String Url = baseUrl + "/client/v1/my-legal-entities";
                String result = HttpWebHelper.GetZTKReqData(Url,"","get",token.token);
                // A body longer than 10 characters is parsed and code forced to "200"; exactly
                // "{}" sets "440"; any other short body leaves code as the new RetEntity holds it.
                if (result.Length > 10)
                {
                    respon = JsonConvert.DeserializeObject<RetEntity<MyLegalModel>>(result);
                    respon.code = "200";
                    RetEntity<MyCertInfoModel> resCert = GetMyCertInfoModel(token.token);
                    if (resCert.code== "200") {
                        // A null data object makes this assignment throw, and the catch returns
                        // the exception message in msg.
                        respon.data.certModel = resCert.data;
                    }
                    else
                    {
                        respon.data.certModel = null;
                    }
                }
                else
                {
                    if (result== "{}")
                    {
                        respon.code = "440";
                    }
                }
                return respon;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message,ex);
                respon.msg = ex.Message;
                return respon;
            }
        }


        public RetEntity<MyCertInfoModel> GetMyCertInfoModel(String token)
        {
            RetEntity<MyCertInfoModel> respon = new RetEntity<MyCertInfoModel>();
            try
            {
                String Url = baseUrl + "/client/v1/my-cert-info";
                String result = HttpWebHelper.GetZTKReqData(Url, "", "get", token);
                LogHelper.WriteLog("GetMyCertInfoModel",result);
                // Only a body longer than 10 characters is parsed and marked "200"; there is no
                // "{}" case here.
                if (result.Length > 10)
                {
                    respon = JsonConvert.DeserializeObject<RetEntity<MyCertInfoModel>>(result);
                    respon.code = "200";
                }
                return respon;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
                respon.msg = ex.Message;
                return respon;
            }
           
        }

    }
}

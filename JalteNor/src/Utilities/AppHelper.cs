/*
 * Client for the server's QR-code session API, used with a phone certificate app, plus QR image
 * helpers. A session is created with GetQrCode, polled with QueryQRResult until the phone answers,
 * and replied to with UpdateQRResult. All three send requests through HttpWebJHHelper with the
 * static appkeyid and an HMACSHA1Text signature keyed by appsecret. Both keys are read from
 * app.config once, when the class is first used. The network calls log errors and return null, an
 * empty string or false instead of throwing, while the image helpers let exceptions pass.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZXing;
using ZXing.QrCode;
using JalteNor.Model;

namespace JalteNor.Utilities
{
    /// <summary>
    /// 接口签名与移动证书（手机端）二维码会话。Every call to the server is signed: signature is
    /// HMACSHA1Text of the exact body sent ("" for GET) with appsecret, sent with appkeyid.
    /// </summary>
    public class AppHelper
    {
        /// <summary>
        /// 应用标识（app.config的appkeyid）
        /// </summary>
        public static string appkeyid = ConfigurationManager.AppSettings["appkeyid"];

        /// <summary>
        /// 应用密钥（app.config的appsecret）
        /// </summary>
        public static string appsecret = ConfigurationManager.AppSettings["appsecret"];

        /// <summary>
        /// HMAC-SHA1签名
        /// </summary>
        /// <param name="text">原文</param>
        /// <param name="key">密钥</param>
        /// <returns>签名值的Base64</returns>
        public static string HMACSHA1Text(string text, string key)
        {
            // Key and text are both UTF-8 encoded, and the 20-byte HMAC-SHA1 digest becomes a
            // 28-character Base64 string.
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        /// <summary>
        /// 创建二维码会话
        /// </summary>
        /// <param name="type">会话类型：09激活，10扫码检测</param>
        /// <param name="data">发给手机端的数据</param>
        /// <returns>会话（uuid、type、data），失败返回null</returns>
        public static AppQrModel GetQrCode(string type, string data)
        {
            try
            {
                Hashtable bodyParam = new Hashtable();
                bodyParam.Add("type", type);
                bodyParam.Add("data", data);
                // The Hashtable serializes to a JSON object with type and data keys, and the
                // signature covers this exact string, so the body must be sent as is and not
                // serialized again.
                string jsonStr = JsonConvert.SerializeObject(bodyParam);
                string Sign = HMACSHA1Text(jsonStr, appsecret);
                string retstr = HttpWebJHHelper.GetReqData("/dev-api/app/qrcode/create", jsonStr, "post", appkeyid, Sign);
                RetEntity<AppQrModel> retEntity = JsonConvert.DeserializeObject<RetEntity<AppQrModel>>(retstr);
                // Only code "200" counts as success; any other reply is logged whole, and null is
                // returned.
                if (retEntity.code == "200")
                {
                    return retEntity.data;
                }
                LogHelper.WriteLog("GetQrCode", retstr);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }
            return null;
        }

        /// <summary>
        /// 查询手机端的返回
        /// </summary>
        /// <param name="uuid">会话id</param>
        /// <returns>手机端返回的数据，尚未返回时为空串</returns>
        public static string QueryQRResult(string uuid)
        {
            // Convenience overload that discards the type, code and message.
            string type, code, msg;
            return QueryQRResult(uuid, out type, out code, out msg);
        }

        /// <summary>
        /// 查询手机端的返回
        /// </summary>
        /// <param name="uuid">会话id</param>
        /// <param name="type">返回类型（10、11、12）</param>
        /// <param name="code">手机端返回的状态码；服务器未返回结果时为服务器的状态码（如440）</param>
        /// <param name="msg">对应的说明</param>
        /// <returns>手机端返回的数据，尚未返回时为空串</returns>
        public static string QueryQRResult(string uuid, out string type, out string code, out string msg)
        {
            type = "";
            code = "";
            msg = "";
            try
            {
                string Sign = HMACSHA1Text("", appsecret);
                string retstr = HttpWebJHHelper.GetReqData("/dev-api/app/qrcode/result/" + uuid, "", "get", appkeyid, Sign);
                JObject retObj = JObject.Parse(retstr);
                // If the server returns 200 but data is not a JSON object, code keeps the server's
                // 200 and the method returns empty, the same as when the phone has not answered
                // yet.
                code = (string)retObj["code"];
                msg = (string)retObj["msg"];
                JObject result = retObj["data"] as JObject;
                if (code == "200" && result != null)
                {
                    type = (string)result["type"];
                    code = (string)result["code"];
                    msg = (string)result["msg"];
                    JToken data = result["data"];
                    // A phone answer with null or missing data also returns empty; only type and
                    // code tell it apart from no answer.
                    if (data == null || data.Type == JTokenType.Null)
                    {
                        return "";
                    }
                    // The phone's data is a JSON text; an object sent as such is passed on as text.
                    return data.Type == JTokenType.String ? (string)data : data.ToString(Formatting.None);
                }
            }
            catch (Exception ex)
            {
                // Network or parse failures are logged, and any out values set before the failure
                // are kept, e.g. code may already hold the server's value.
                LogHelper.WriteLog(ex.Message, ex);
            }
            return "";
        }

        /// <summary>
        /// 回复手机端（type 11已验证，12密钥数据，13结束）
        /// </summary>
        /// <param name="model">uuid、type、data</param>
        /// <returns>服务器返回200时为true</returns>
        public static bool UpdateQRResult(AppQrModel model)
        {
            try
            {
                // The whole model is serialized and signed as sent; data is a string property, so
                // nested JSON must already be text and is sent escaped.
                string jsonStr = JsonConvert.SerializeObject(model);
                string Sign = HMACSHA1Text(jsonStr, appsecret);
                string retstr = HttpWebJHHelper.GetReqData("/dev-api/app/qrcode/update", jsonStr, "post", appkeyid, Sign);
                // Only the code is checked, and the data part of the reply is ignored.
                RetEntity<object> retEntity = JsonConvert.DeserializeObject<RetEntity<object>>(retstr);
                if (retEntity.code == "200")
                {
                    return true;
                }
                LogHelper.WriteLog("UpdateQRResult", retstr);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }
            return false;
        }

        /// <summary>
        /// 生成二维码图片
        /// </summary>
        /// <param name="content">二维码内容</param>
        /// <returns></returns>
        public static Image GenByZXingNet(string content)
        {
            // Makes a 240 by 240 QR bitmap with a one-module margin, encoding the content as UTF-8
            // without an ECI marker.
            BarcodeWriter writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            writer.Options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = 240,
                Height = 240,
                Margin = 1
            };
            return writer.Write(content);
        }

        /// <summary>
        /// 图片转Base64（jpeg）
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static string ToBase64(Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The image is re-encoded as JPEG whatever its own format, and the Base64 covers
                // the full file bytes with no data-URI prefix.
                image.Save(ms, ImageFormat.Jpeg);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }
}

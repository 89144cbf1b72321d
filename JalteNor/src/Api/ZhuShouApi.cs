/*
 * Fetches helper configuration lists from the configured API with GET requests, deserializes each
 * JSON reply into a RetEntity, and caches successful replies under the application's Cache folder.
 * The CA, regex, plugin-file and app fetches first ask a CacheApi method and go to the network
 * only when it answers code 200 or 400. The CA, regex and app fetches also save the bare data list
 * as a json file and mirror it into the 32-bit system folder when that copy is missing or older.
 * Every method catches all exceptions, logs the message and returns it with code 500.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JalteNor.Utilities;
using JalteNor.Model;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace JalteNor.Api
{
    /// <summary>
    /// Holds no state: every member is static and reads the shared API address from
    /// Program.configEntity and the key id and secret from AppHelper.
    /// </summary>
    public class ZhuShouApi
    {

        /// <summary>
        /// 获取助手CA证书列表
        /// </summary>
        public static RetEntity<List<InfoKeyModel>> GetZhuShouCAList()
        {
            // The updateTime query value is one year before the current local time, written as
            // year-month-day and 24-hour hour:minute:second, and is sent as the only filter of
            // this request.
            var endTime = DateTime.Now;
            endTime = endTime.AddYears(-1);
            var strendTime = endTime.ToString("yyyy-MM-dd HH:mm:ss");

            RetEntity<List<InfoKeyModel>> ret = new RetEntity<List<InfoKeyModel>>();
            try
            {
                
                // Only cache codes 200 and 400 lead to a fetch; any other code leaves ret as a
                // fresh empty entity, which is returned without touching the network or any file.
                var cacheRet = CacheApi.GetCACacheList();
                if (cacheRet.code == "200" || cacheRet.code == "400")
                {
                    string url = Program.configEntity.ApiUrl + "/dev-api/system/key/zs/list?updateTime=" + strendTime;
                    // The signature is computed from an empty text and the app secret only, so it
                    // does not depend on the URL and is the same for every request made with that
                    // secret.
                    var hmac = AppHelper.HMACSHA1Text("", AppHelper.appsecret);
                    string result = HttpWebJHHelper.GetReqData(url,"","get",AppHelper.appkeyid,hmac);

                    // When the body deserializes to null, the empty default entity is kept;
                    // malformed JSON throws instead and ends in the catch as code 500.
                    ret = JsonConvert.DeserializeObject<RetEntity<List<InfoKeyModel>>>(result) ?? ret;
                    // CAList.txt receives the raw reply with its code and message, while ggzy.json
                    // receives only the data list serialized again.
                    string cachePath = Application.StartupPath + "/Cache/CAList.txt";
                    string ggzyPath = Application.StartupPath + "/Cache/ggzy.json";
                    // Both files are rewritten only on code 200, so any other reply leaves the
                    // earlier files and their write times as they were.
                    if (ret.code == "200")
                    {
                        //写入缓存
                        CacheHelper.SetCache(cachePath, result);
                        CacheHelper.SetCache(ggzyPath, JsonConvert.SerializeObject(ret.data));
                    }
                    // Any exception from this mirroring step is caught below and turns the whole
                    // result into code 500, even when the download itself returned 200.
                    string filePath = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + "\\ggzy.json";
                    if (File.Exists(filePath))
                    {
                        FileInfo systemFile = new FileInfo(filePath);
                        FileInfo cacheFile = new FileInfo(ggzyPath);
                        //刚下载的比目标缓存文件要新
                        if (cacheFile.LastWriteTime > systemFile.LastWriteTime)
                        {
                            // The system copy is replaced only when the cache file's last write
                            // time is later, as it is right after a 200 reply rewrote ggzy.json;
                            // after any other reply the cache file keeps its earlier time.
                            File.Copy(ggzyPath, filePath, true);
                        }
                    }
                    else
                    {
                        // With no system copy yet, the cache file is copied whatever this call's
                        // reply code was; if ggzy.json does not exist, File.Copy throws and the
                        // result becomes code 500.
                        File.Copy(ggzyPath, filePath, true);
                    }
                }

            }
            catch (Exception ex)
            {
                ret.code = "500";
                ret.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "ZhushouCAList");
            }
            return ret;
        }


        /// <summary>
        /// 获取助手正则列表
        /// </summary>
        public static RetEntity<List<InfoRaModel>> GetZhuShouRegexList()
        {
            RetEntity<List<InfoRaModel>> ret = new RetEntity<List<InfoRaModel>>();
            try
            {
                // This uses the same gate as the CA list, so the fetch runs only when the regex
                // cache lookup returns 200 or 400.
                var cacheRet = CacheApi.GetCARegCacheList();
                if (cacheRet.code == "200" || cacheRet.code == "400")
                {
                    // Unlike the CA list, no updateTime filter is added, so the request carries no
                    // query string.
                    string url = Program.configEntity.ApiUrl + "/dev-api/system/ra/zhengze/list";

                    var hmac = AppHelper.HMACSHA1Text("", AppHelper.appsecret);
                    string result = HttpWebJHHelper.GetReqData(url, "", "get", AppHelper.appkeyid, hmac);
                    ret = JsonConvert.DeserializeObject<RetEntity<List<InfoRaModel>>>(result) ?? ret;
                    string cachePath = Application.StartupPath + "/Cache/CARegexList.txt";
                    // On a 200 reply the raw reply goes to CARegexList.txt and only the data list
                    // goes to ggzyRegex.json.
                    string ggzyPath = Application.StartupPath + "/Cache/ggzyRegex.json";
                    if (ret.code == "200")
                    {
                        //写入缓存
                        CacheHelper.SetCache(cachePath, result);
                        //写入文件
                        CacheHelper.SetCache(ggzyPath, JsonConvert.SerializeObject(ret.data));
                    }
                    // The file is mirrored to the SystemX86 folder under the same name with the
                    // rule used for the CA list: copied when missing, or when the cache file has a
                    // later write time.
                    string filePath = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + "\\ggzyRegex.json";
                    if (File.Exists(filePath))
                    {
                        FileInfo systemFile = new FileInfo(filePath);
                        FileInfo cacheFile = new FileInfo(ggzyPath);
                        //刚下载的比目标缓存文件要新
                        if (cacheFile.LastWriteTime > systemFile.LastWriteTime)
                        {
                            File.Copy(ggzyPath, filePath, true);
                        }
                    }
                    else
                    {
                        File.Copy(ggzyPath, filePath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ret.code = "500";
                ret.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetZhuShouRegexList");
            }
            return ret;
        }
        /// <summary>
        /// 获取插件配置
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<PlugFileEntity>> GetPlugFileList()
        {
            RetEntity<List<PlugFileEntity>> ret = new RetEntity<List<PlugFileEntity>>();
            try
            {
                // The fetch is gated on the plugin cache lookup like the other lists, but only the
                // raw reply is cached and nothing is copied to the system folder.
                var cacheRet = CacheApi.GetPlugFileList();
                if (cacheRet.code == "200" || cacheRet.code == "400")
                {
                    string url = Program.configEntity .ApiUrl + "/dev-api/system/plugfile/all/list";
                    var hmac = AppHelper.HMACSHA1Text("", AppHelper.appsecret);
                    string result = HttpWebJHHelper.GetReqData(url, "", "get", AppHelper.appkeyid, hmac);
                    ret = JsonConvert.DeserializeObject<RetEntity<List<PlugFileEntity>>>(result) ?? ret;
                    string cachePath = Application.StartupPath + "/Cache/PlugFileList.txt";
                    if (ret.code == "200")
                    {
                        //写入缓存
                        CacheHelper.SetCache(cachePath, result);
                    }
                }
            }
            catch (Exception ex)
            {
                ret.code = "500";
                ret.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetPlugFileList");
            }
            return ret;
        }

        /// <summary>
        /// 获取应用配置
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<AppModel>> GetZhuShouAppList()
        {
            RetEntity<List<AppModel>> ret = new RetEntity<List<AppModel>>();
            try
            {
                var cacheRet = CacheApi.GetAppList();
                if (cacheRet.code == "200" || cacheRet.code == "400")
                {
                    // The request, signature and null handling match the CA list; only the path
                    // and the cache file names differ.
                    string url = Program.configEntity.ApiUrl + "/dev-api/system/apiuser/query/plug/list";
                    var hmac = AppHelper.HMACSHA1Text("", AppHelper.appsecret);
                    string result = HttpWebJHHelper.GetReqData(url, "", "get", AppHelper.appkeyid, hmac);
                    ret = JsonConvert.DeserializeObject<RetEntity<List<AppModel>>>(result) ?? ret;
                    string cachePath = Application.StartupPath + "/Cache/AppList.txt";
                    // ggzyApp.json holds only the data list and is mirrored into SystemX86 when
                    // the copy there is missing or older than this file.
                    string ggzyPath = Application.StartupPath + "/Cache/ggzyApp.json";
                    if (ret.code == "200")
                    {        //写入缓存
                        CacheHelper.SetCache(cachePath, result);
                        //写入文件
                        CacheHelper.SetCache(ggzyPath, JsonConvert.SerializeObject(ret.data));
                    }
                    string filePath = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + "\\ggzyApp.json";
                    if (File.Exists(filePath))
                    {
                        FileInfo systemFile = new FileInfo(filePath);
                        FileInfo cacheFile = new FileInfo(ggzyPath);
                        //刚下载的比目标缓存文件要新
                        if (cacheFile.LastWriteTime > systemFile.LastWriteTime)
                        {
                            File.Copy(ggzyPath, filePath, true);
                        }
                    }
                    else
                    {
                        File.Copy(ggzyPath, filePath,true);
                    }

                }
            }
            catch (Exception ex)
            {
                ret.code = "500";
                ret.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetZhuShouAppList");
            }
            return ret;
        }



        /// <summary>
        /// 获取交易系统配置
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<JyxtModel>> GetZhuShouJyxtList()
        {
            RetEntity<List<JyxtModel>> ret = new RetEntity<List<JyxtModel>>();
            try
            {
                // No cache lookup comes before this request, so each call goes to the network, and
                // only a 200 reply replaces JyxtList.txt.
                string cachePath = Application.StartupPath + "/Cache/JyxtList.txt";
                string url = Program.configEntity.ApiUrl + "/dev-api/system/jy/zs/list";
                var hmac = AppHelper.HMACSHA1Text("", AppHelper.appsecret);
                string result = HttpWebJHHelper.GetReqData(url, "", "get", AppHelper.appkeyid, hmac);

                ret = JsonConvert.DeserializeObject<RetEntity<List<JyxtModel>>>(result) ?? ret;

                if (ret.code == "200")
                {
                    //写入缓存
                    CacheHelper.SetCache(cachePath, result);
                }
            }
            catch (Exception ex)
            {
                ret.code = "500";
                ret.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetZhuShouJyxtList");
            }
            return ret;
        }

        /// <summary>
        /// 获取联系表配置
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<JyxtModel>> GetZhuShouContactList()
        {
            RetEntity<List<JyxtModel>> ret = new RetEntity<List<JyxtModel>>();
            try
            {
                // This returns the same JyxtModel list shape as GetZhuShouJyxtList and also
                // fetches with no cache lookup, caching a 200 reply to ContactList.txt.
                string cachePath = Application.StartupPath + "/Cache/ContactList.txt";
                string url = Program.configEntity.ApiUrl + "/dev-api/system/contact/zs/list";
                var hmac = AppHelper.HMACSHA1Text("", AppHelper.appsecret);
                string result = HttpWebJHHelper.GetReqData(url, "", "get", AppHelper.appkeyid, hmac);

                ret = JsonConvert.DeserializeObject<RetEntity<List<JyxtModel>>>(result) ?? ret;

                if (ret.code == "200")
                {
                    //写入缓存
                    CacheHelper.SetCache(cachePath, result);
                }
            }
            catch (Exception ex)
            {
                ret.code = "500";
                ret.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetZhuShouContactList");
            }
            return ret;
        }


        /// <summary>
        /// 获取字典配置
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<DicModel>> GetDicList(string name)
        {
            RetEntity<List<DicModel>> ret = new RetEntity<List<DicModel>>();
            try
            {
                // name is inserted unchanged into both the cache file name and the URL path; a
                // name of abc gives Cache/abc.txt and the path ending in type/new/abc.
                string cachePath = Application.StartupPath + "/Cache/"+name+".txt";
                string url = "/prod-api/system/dict/data/type/new/"+name;
                var hmac = AppHelper.HMACSHA1Text("", AppHelper.appsecret);
                string result = HttpWebJHHelper.GetReqData(url, "", "get", AppHelper.appkeyid, hmac);

                ret = JsonConvert.DeserializeObject<RetEntity<List<DicModel>>>(result) ?? ret;

                if (ret.code == "200")
                {
                    //写入缓存
                    CacheHelper.SetCache(cachePath, result);
                }
            }
            catch (Exception ex)
            {
                ret.code = "500";
                ret.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetPlugTypeList");
            }
            return ret;
        }



        /// <summary>
        /// 获取助手应用列表
        /// </summary>
        public static RetEntity<List<PlugsModel>> GetZhuShouNewPlugList()
        {
            RetEntity<List<PlugsModel>> ret = new RetEntity<List<PlugsModel>>();

            try
            {
                // There is no cache lookup and no data-only file here; a 200 reply is cached only
                // as raw text in ZhuShouNewPlugList.txt.
                string cachePath = Application.StartupPath + "/Cache/ZhuShouNewPlugList.txt";
                string url = "/dev-api/system/newplug/zs/list";
                var hmac = AppHelper.HMACSHA1Text("", AppHelper.appsecret);
                string result = HttpWebJHHelper.GetReqData(url, "", "get", AppHelper.appkeyid, hmac);

                ret = JsonConvert.DeserializeObject<RetEntity<List<PlugsModel>>>(result) ?? ret;

                if (ret.code == "200")
                {
                    //写入缓存
                    CacheHelper.SetCache(cachePath, result);
                }
            }
            catch (Exception ex)
            {
                ret.code = "500";
                ret.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "ZhuShouNewPlugList");
            }
            return ret;
        }


        /// <summary>
        /// 获取最新助手版本信息
        /// </summary>
        public static RetEntity<ZhuShouEntity> GetZhuShouVersionInfo2(string versionIn)
        {
            RetEntity<ZhuShouEntity> ret = new RetEntity<ZhuShouEntity>();
            try
            {

                // versionIn is appended without escaping, so a value of 1.2 yields versionIn=1.2,
                // while a value holding & or # would change the query.
                string url = "/dev-api/system/version/zs/list?versionIn="+versionIn;
                // Unlike GetZhuShouVersionInfo, this call goes through HttpWebHelper with no key
                // id or signature and uses the path without /new; the reply is not cached.
                string result = HttpWebHelper.GetReqData(url, "", "get","");
                ret = JsonConvert.DeserializeObject<RetEntity<ZhuShouEntity>>(result) ?? ret;

            }
            catch (Exception ex)
            {
                ret.code = "500";
                ret.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetZhuShouVersionInfo");
            }
            return ret;
        }
        /// <summary>
        /// 获取最新助手版本信息
        /// </summary>
        public static RetEntity<ZhuShouEntity> GetZhuShouVersionInfo(string versionIn)
        {
            RetEntity<ZhuShouEntity> ret = new RetEntity<ZhuShouEntity>();
            try
            {

                // This is signed like the list fetches and aimed at the /new path; the reply is
                // returned without caching, and a null deserialization keeps the empty entity.
                string url = "/dev-api/system/version/zs/list/new?versionIn=" + versionIn;
                var hmac = AppHelper.HMACSHA1Text("", AppHelper.appsecret);
                string result = HttpWebJHHelper.GetReqData(url, "", "get", AppHelper.appkeyid, hmac);

                ret = JsonConvert.DeserializeObject<RetEntity<ZhuShouEntity>>(result) ?? ret;

            }
            catch (Exception ex)
            {
                ret.code = "500";
                ret.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetZhuShouVersionInfo");
            }
            return ret;
        }

    }
}

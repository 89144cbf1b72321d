using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalteNor.Model;
using JalteNor.Utilities;
using Newtonsoft.Json;

namespace JalteNor.Api
{
    /// <summary>
    /// 助手Api
    /// </summary>
    public class ZhuShouApi
    {
        /// <summary>
        /// 获取当前插件列表
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<InfoKeyModel>> GetZhuShouCAList()
        {
            // The query always asks for keys updated within the last year; the server reply is
            // what gets cached, not a local filter.
            DateTime dt = DateTime.Now;
            dt = dt.AddYears(-1);
            string time = dt.ToString("yyyy-MM-dd HH:mm:ss");
            RetEntity<List<InfoKeyModel>> model = new RetEntity<List<InfoKeyModel>>();
            try
            {
                //缓存
                RetEntity<List<InfoKeyModel>> retCom = CacheApi.GetCACacheList();
                // The server is contacted only when the cache lookup returns 200 or 400; any other
                // cache code skips the fetch and returns an empty model.
                if (retCom.code == "200" || retCom.code == "400")
                {
                    string url = Program.configEntity.ApiUrl + "/dev-api/system/key/zs/list?updateTime=" + time;
                    string str = HttpWebHelper.GetReqData(url, "", "get", "");
                    // A null or malformed reply makes the next line throw, which lands in the
                    // catch and turns the result into code 500.
                    model = JsonConvert.DeserializeObject<RetEntity<List<InfoKeyModel>>>(str);
                    string caListUrl = Application.StartupPath + "/Cache/CAList.txt";
                    string ggzyName = Application.StartupPath + "/Cache/ggzy.json";
                    // Cache files are rewritten only on a 200 reply, so a failed fetch leaves the
                    // previous cached copy in place.
                    if (model.code == "200")
                    {
                        CacheHelper.SetCache(caListUrl, str);
                        // The shared json holds only the data list, without the code and msg
                        // envelope kept in CAList.txt.
                        CacheHelper.SetCache(ggzyName, JsonConvert.SerializeObject(model.data));
                    }
                    // SystemX86 names the 32-bit system folder, so other processes on the machine
                    // can read the same list.
                    string ggzyName86 = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + "\\ggzy.json";
                    //是否存在
                    if (System.IO.File.Exists(ggzyName86))
                    {
                        System.IO.FileInfo file = new System.IO.FileInfo(ggzyName86);
                        System.IO.FileInfo file2 = new System.IO.FileInfo(ggzyName);
                        // The system copy is replaced only when the local file is newer, so an
                        // unchanged cache does not rewrite the system folder.
                        if (file2.LastWriteTime > file.LastWriteTime)
                        {
                            // Copy needs write access to the system folder; a refusal throws and
                            // is reported as code 500 even after the cache was saved.
                            System.IO.File.Copy(ggzyName, ggzyName86, true);
                        }
                    }
                    else
                    {
                        // If the local json has never been written, this copy throws because the
                        // source file is missing.
                        System.IO.File.Copy(ggzyName, ggzyName86, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // If the fetch failed before deserializing, model is still the fresh instance
                // created above, so setting code here cannot hit null.
                model.code = "500";
                model.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "ZhushouCAList");
            }
            return model;
        }
        
        /// <summary>
        /// 获取当前插件正则列表
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<InfoRaModel>> GetZhuShouRegexList()
        {
            RetEntity<List<InfoRaModel>> model = new RetEntity<List<InfoRaModel>>();
            try
            {
                //缓存
                RetEntity<List<InfoRaModel>> retCom = CacheApi.GetCARegCacheList();
                // Same cache gate as the key list: only cache codes 200 or 400 lead to a server
                // request.
                if (retCom.code == "200" || retCom.code == "400")
                {
                    string url = Program.configEntity.ApiUrl + "/dev-api/system/ra/zhengze/list";
                    string str = HttpWebHelper.GetReqData(url, "", "get", "");
                    model = JsonConvert.DeserializeObject<RetEntity<List<InfoRaModel>>>(str);
                    string caListUrl = Application.StartupPath + "/Cache/CARegexList.txt";
                    string ggzyName = Application.StartupPath + "/Cache/ggzyRegex.json";
                    if (model.code == "200")
                    {
                        CacheHelper.SetCache(caListUrl, str);
                        CacheHelper.SetCache(ggzyName, JsonConvert.SerializeObject(model.data));
                    }
                    // The regex list goes to its own file so it sits beside ggzy.json in the
                    // system folder without overwriting it.
                    string ggzyName86 = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + "\\ggzyRegex.json";
                    //是否存在
                    if (System.IO.File.Exists(ggzyName86))
                    {
                        System.IO.FileInfo file = new System.IO.FileInfo(ggzyName86);
                        System.IO.FileInfo file2 = new System.IO.FileInfo(ggzyName);
                        if (file2.LastWriteTime > file.LastWriteTime)
                        {
                            System.IO.File.Copy(ggzyName, ggzyName86, true);
                        }
                    }
                    else
                    {
                        System.IO.File.Copy(ggzyName, ggzyName86, true);
                    }
                }
            }
            catch (Exception ex)
            {
                model.code = "500";
                model.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "ZhushouCAList");
            }
            return model;
        }

        /// <summary>
        /// 获取动态库列表
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<PlugFileEntity>> GetPlugFileList()
        {
            RetEntity<List<PlugFileEntity>> model = new RetEntity<List<PlugFileEntity>>();
            try
            {
                //缓存
                RetEntity<List<PlugFileEntity>> retCom = CacheApi.GetPlugFileList();
                // Plug-in libraries are cached locally only and are not copied to the system
                // folder.
                if (retCom.code == "200" || retCom.code == "400")
                {
                    string url = Program.configEntity.ApiUrl + "/dev-api/system/plugfile/all/list";
                    string str = HttpWebHelper.GetReqData(url, "", "get", "");
                    model = JsonConvert.DeserializeObject<RetEntity<List<PlugFileEntity>>>(str);
                    string plugFileUrl = Application.StartupPath + "/Cache/PlugFileList.txt";
                    if (model.code == "200")
                    {
                        CacheHelper.SetCache(plugFileUrl, str);
                    }
                }
            }
            catch (Exception ex)
            {
                model.code = "500";
                model.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetPlugFileList");
            }
            return model;
        }
        /// <summary>
        /// 获取软件列表
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<AppModel>> GetZhuShouAppList()
        {
            RetEntity<List<AppModel>> model = new RetEntity<List<AppModel>>();
            try
            {
                //缓存
                RetEntity<List<AppModel>> retCom = CacheApi.GetAppList();
                if (retCom.code == "200" || retCom.code == "400")
                {
                    string url = Program.configEntity.ApiUrl + "/dev-api/system/apiuser/query/plug/list";
                    string str = HttpWebHelper.GetReqData(url, "", "get", "");
                    model = JsonConvert.DeserializeObject<RetEntity<List<AppModel>>>(str);
                    string appUrl = Application.StartupPath + "/Cache/AppList.txt";
                    string ggzyName = Application.StartupPath + "/Cache/ggzyApp.json";
                    if (model.code == "200")
                    {
                        CacheHelper.SetCache(appUrl, str);
                        CacheHelper.SetCache(ggzyName, JsonConvert.SerializeObject(model.data));
                    }
                    // The app list follows the same newer-wins copy rule as the key and regex
                    // lists.
                    string ggzyName86 = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + "\\ggzyApp.json";
                    //是否存在
                    if (System.IO.File.Exists(ggzyName86))
                    {
                        System.IO.FileInfo file = new System.IO.FileInfo(ggzyName86);
                        System.IO.FileInfo file2 = new System.IO.FileInfo(ggzyName);
                        if (file2.LastWriteTime > file.LastWriteTime)
                        {
                            System.IO.File.Copy(ggzyName, ggzyName86, true);
                        }
                    }
                    else
                    {
                        System.IO.File.Copy(ggzyName, ggzyName86, true);
                    }
                }
            }
            catch (Exception ex)
            {
                model.code = "500";
                model.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetZhuShouAppList");
            }
            return model;
        }
        /// <summary>
        /// 获取交易系统列表
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<JyxtModel>> GetZhuShouJyxtList()
        {
            RetEntity<List<JyxtModel>> model = new RetEntity<List<JyxtModel>>();
            try
            {
                //缓存
                string caListUrl = Application.StartupPath + "/Cache/JyxtList.txt";
                string url = Program.configEntity.ApiUrl + "/dev-api/system/jy/zs/list";
                string str = HttpWebHelper.GetReqData(url, "", "get", "");
                model = JsonConvert.DeserializeObject<RetEntity<List<JyxtModel>>>(str);
                if (model.code == "200")
                {
                    CacheHelper.SetCache(caListUrl, str);
                }
            }
            catch (Exception ex)
            {
                model.code = "500";
                model.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetZhuShouJyxtList");
            }
            return model;
        }

        /// <summary>
        /// 获取联系方式列表
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<JyxtModel>> GetZhuShouContactList()
        {
            RetEntity<List<JyxtModel>> model = new RetEntity<List<JyxtModel>>();
            try
            {
                //缓存
                string caListUrl = Application.StartupPath + "/Cache/ContactList.txt";
                string url = Program.configEntity.ApiUrl + "/dev-api/system/contact/zs/list";
                string str = HttpWebHelper.GetReqData(url, "", "get", "");
                model = JsonConvert.DeserializeObject<RetEntity<List<JyxtModel>>>(str);
                if (model.code == "200")
                {
                    CacheHelper.SetCache(caListUrl, str);
                }
            }
            catch (Exception ex)
            {
                model.code = "500";
                model.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetZhuShouContactList");
            }
            return model;
        }
        /// <summary>
        /// 获取字典列表
        /// </summary>
        /// <param name="name">字典名</param>
        /// <returns></returns>
        public static RetEntity<List<DicModel>> GetDicList(string name)
        {
            RetEntity<List<DicModel>> model = new RetEntity<List<DicModel>>();
            try
            {
                //缓存
                string caListUrl = Application.StartupPath + "/Cache/" + name + ".txt";
                // This path has no ApiUrl prefix, unlike the lists above, and uses prod-api rather
                // than dev-api.
                string url = "/prod-api/system/dict/data/type/" + name;
                string str = HttpWebHelper.GetReqData(url, "", "get", "");
                model = JsonConvert.DeserializeObject<RetEntity<List<DicModel>>>(str);
                if (model.code == "200")
                {
                    CacheHelper.SetCache(caListUrl, str);
                }
            }
            catch (Exception ex)
            {
                model.code = "500";
                model.msg = ex.Message;
                // The log tag here differs from the method name, so search logs by
                // GetPlugTypeList.
                LogHelper.WriteLog(ex.Message, "GetPlugTypeList");
            }
            return model;
        }

        /// <summary>
        /// 获取当前插件列表
        /// </summary>
        /// <returns></returns>
        public static RetEntity<List<PlugsModel>> GetZhuShouNewPlugList()
        {
            RetEntity<List<PlugsModel>> model = new RetEntity<List<PlugsModel>>();
            try
            {
                //缓存
                string caListUrl = Application.StartupPath + "/Cache/ZhuShouNewPlugList.txt";
                // This path has no ApiUrl prefix either, so the base address is whatever
                // GetReqData adds or assumes.
                string url = "/dev-api/system/newplug/zs/list";
                string str = HttpWebHelper.GetReqData(url, "", "get", "");
                model = JsonConvert.DeserializeObject<RetEntity<List<PlugsModel>>>(str);
                if (model.code == "200")
                {
                    CacheHelper.SetCache(caListUrl, str);
                }
            }
            catch (Exception ex)
            {
                model.code = "500";
                model.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "ZhuShouNewPlugList");
            }
            return model;
        }

        /// <summary>
        /// 获取插件信息
        /// </summary>
        /// <returns></returns>
        public static RetEntity<ZhuShouEntity> GetZhuShouVersionInfo(string versionIn)
        {
            RetEntity<ZhuShouEntity> model = new RetEntity<ZhuShouEntity>();
            try
            {
                // versionIn is appended unescaped; characters such as & or spaces change the
                // query.
                string url = "/dev-api/system/version/zs/list?versionIn="+ versionIn;
                string str = HttpWebHelper.GetReqData(url, "", "get", "");
                // The version info is returned as-is and never cached.
                model = JsonConvert.DeserializeObject<RetEntity<ZhuShouEntity>>(str);
            }
            catch (Exception ex)
            {
                model.code = "500";
                model.msg = ex.Message;
                LogHelper.WriteLog(ex.Message, "GetZhuShouVersionInfo");
            }
            return model;
        }
    }
}

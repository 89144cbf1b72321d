// Stand-in for the trading centre's server (see Program.cs): its data. The catalogue is read from the
// data files at each request ("{FileUrl}" and "{ApiUrl}" in them become this server's addresses);
// the records that clients write (units, persons, members, CA records, seals, SMS sent) start from
// records.json and are kept in memory and, when settings.json names a state file, in that file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Server
{
    public class CenterStore
    {
        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        static readonly HashSet<string> PagingFields = new HashSet<string> { "page", "page_size", "apikey" };

        readonly string dataDir;
        readonly string statePath;
        readonly Func<string> fileUrl;
        readonly Func<string> apiUrl;
        readonly int qrMinutes;
        readonly DateTime loadTime = DateTime.Now;
        readonly object sync = new object();
        readonly JObject records;
        readonly Dictionary<string, QrSession> sessions = new Dictionary<string, QrSession>();

        class QrSession
        {
            public string uuid;
            public string type;
            public string data;
            public DateTime created;
            public bool ended;
            public JObject answer;
            public JArray updates = new JArray();
        }

        public CenterStore(string dataDir, string statePath, Func<string> fileUrl, Func<string> apiUrl, int qrMinutes)
        {
            this.dataDir = dataDir;
            this.statePath = statePath;
            this.fileUrl = fileUrl;
            this.apiUrl = apiUrl;
            this.qrMinutes = qrMinutes;
            string source = statePath != null && File.Exists(statePath) ? statePath : Path.Combine(dataDir, "records.json");
            records = (JObject)Parse(File.ReadAllText(source));
        }

        /// <summary>JSON as written: dates stay strings.</summary>
        public static JToken Parse(string text)
        {
            return JsonConvert.DeserializeObject<JToken>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        public JToken ReadData(string fileName)
        {
            return Parse(File.ReadAllText(Path.Combine(dataDir, fileName)).Replace("{FileUrl}", fileUrl()).Replace("{ApiUrl}", apiUrl()));
        }

        JArray ReadList(string fileName)
        {
            return (JArray)ReadData(fileName);
        }

        static string Str(JToken token, string name)
        {
            JToken v = token?[name];
            return v == null || v.Type == JTokenType.Null ? null : v.ToString();
        }

        #region catalogue
        public Reply List(string fileName)
        {
            JArray list = ReadList(fileName);
            return list.Count > 0 ? Reply.Ok(list) : Reply.Empty();
        }

        /// <summary>
        /// Key types changed since updateTime. A key type's "raIds" name its entries in regex.json
        /// (sent as raList) and its "plugId" its entry in plugs.json (sent as plugs); one without an
        /// updateTime counts as changed when this server loaded its data.
        /// </summary>
        public Reply KeyTypes(string updateTime)
        {
            JArray ras = ReadList("regex.json");
            JArray plugs = ReadList("plugs.json");
            DateTime.TryParse(updateTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime since);
            JArray result = new JArray();
            foreach (JObject key in ReadList("keys.json").OfType<JObject>())
            {
                DateTime changed = Str(key, "updateTime") == null ? loadTime : DateTime.Parse(Str(key, "updateTime"), CultureInfo.InvariantCulture);
                if (changed < since)
                {
                    continue;
                }
                JObject item = (JObject)key.DeepClone();
                HashSet<string> raIds = new HashSet<string>((item["raIds"] as JArray ?? new JArray()).Select(t => t.ToString()));
                string plugId = Str(item, "plugId");
                item.Remove("raIds");
                item.Remove("plugId");
                item["updateTime"] = changed.ToString(TimeFormat);
                item["raList"] = new JArray(ras.Where(r => raIds.Contains(Str(r, "raid"))).Select(r => r.DeepClone()));
                JToken plug = plugs.FirstOrDefault(p => Str(p, "id") == plugId);
                item["plugs"] = plug == null ? JValue.CreateNull() : plug.DeepClone();
                result.Add(item);
            }
            return result.Count > 0 ? Reply.Ok(result) : Reply.Empty();
        }

        /// <summary>Plug-ins in their "sort" order.</summary>
        public Reply Plugs()
        {
            List<JToken> list = ReadList("plugs.json").OrderBy(p => (int?)p["sort"] ?? 0).ToList();
            return list.Count > 0 ? Reply.Ok(list) : Reply.Empty();
        }

        /// <summary>Entries of dict.json whose dictType is name, in dictSort order.</summary>
        public Reply Dict(string name)
        {
            List<JToken> list = ReadList("dict.json").Where(d => Str(d, "dictType") == name)
                .OrderBy(d => int.TryParse(Str(d, "dictSort"), out int n) ? n : 0).ToList();
            return list.Count > 0 ? Reply.Ok(list) : Reply.Empty();
        }

        /// <summary>The highest published (status "1", delFlag "0") record of versions.json.</summary>
        public Reply LatestVersion()
        {
            JToken latest = ReadList("versions.json")
                .Where(v => Str(v, "status") == "1" && Str(v, "delFlag") != "2")
                .OrderByDescending(v => Version.TryParse(Str(v, "versionNo"), out Version n) ? n : new Version(0, 0))
                .FirstOrDefault();
            return latest != null ? Reply.Ok(latest) : Reply.Empty("暂无发布的版本");
        }
        #endregion

        #region records
        JArray Table(string name)
        {
            return (JArray)records[name];
        }

        void Save()
        {
            if (statePath == null)
            {
                return;
            }
            File.WriteAllText(statePath, records.ToString(Formatting.Indented));
        }

        /// <summary>The request's fields other than paging, with a value, as (field, value).</summary>
        static List<KeyValuePair<string, string>> Conditions(JObject req, Func<string, string> field)
        {
            return req.Properties()
                .Where(p => !PagingFields.Contains(p.Name) && p.Value.Type != JTokenType.Null && p.Value.ToString() != "")
                .Select(p => new KeyValuePair<string, string>(field(p.Name), p.Value.ToString()))
                .ToList();
        }

        static bool Matches(JToken record, List<KeyValuePair<string, string>> conditions)
        {
            return conditions.All(c => Str(record, c.Key) == c.Value);
        }

        /// <summary>
        /// The records of table whose fields equal the request's (request field names mapped by
        /// field), one page of them when page and page_size are given.
        /// </summary>
        public Reply Find(string table, JObject req, Func<string, string> field)
        {
            lock (sync)
            {
                List<KeyValuePair<string, string>> conditions = Conditions(req, field);
                List<JToken> found = Table(table).Where(r => Matches(r, conditions)).ToList();
                if (int.TryParse(Str(req, "page_size"), out int size) && size > 0)
                {
                    int page = int.TryParse(Str(req, "page"), out int p) && p > 0 ? p : 1;
                    found = found.Skip((page - 1) * size).Take(size).ToList();
                }
                if (found.Count == 0)
                {
                    return Reply.Empty();
                }
                return Reply.Ok(new JArray(found.Select(r => r.DeepClone())));
            }
        }

        /// <summary>Adds the posted record (its non-null fields; a new rowguid when it has none). data: rows added.</summary>
        public Reply Insert(string table, JObject body)
        {
            lock (sync)
            {
                JObject record = new JObject(body.Properties().Where(p => p.Value.Type != JTokenType.Null).Select(p => new JProperty(p.Name, p.Value)));
                if (string.IsNullOrEmpty(Str(record, "rowguid")))
                {
                    record["rowguid"] = Guid.NewGuid().ToString();
                }
                if (string.IsNullOrEmpty(Str(record, "operatedate")))
                {
                    record["operatedate"] = DateTime.Now.ToString(TimeFormat);
                }
                Table(table).Add(record);
                Save();
                return Reply.Ok(1);
            }
        }

        /// <summary>body {query, body}: sets body's non-null fields on the records matching query's. data: rows changed.</summary>
        public Reply Update(string table, JObject req)
        {
            lock (sync)
            {
                JObject values = (JObject)req["body"];
                List<KeyValuePair<string, string>> conditions = Conditions((JObject)req["query"], f => f);
                if (conditions.Count == 0)
                {
                    return Reply.Code(400, "更新条件为空");
                }
                List<JProperty> changes = values.Properties().Where(p => p.Value.Type != JTokenType.Null).ToList();
                int count = 0;
                foreach (JObject record in Table(table).OfType<JObject>().Where(r => Matches(r, conditions)))
                {
                    foreach (JProperty change in changes)
                    {
                        record[change.Name] = change.Value.DeepClone();
                    }
                    count++;
                }
                if (count > 0)
                {
                    Save();
                }
                return Reply.Ok(count, count > 0 ? "操作成功" : "没有匹配的记录");
            }
        }
        #endregion

        #region seals
        static Reply SealAnswer(string code, object data, string message)
        {
            return Reply.Ok(new JObject { ["code"] = code, ["data"] = data == null ? JValue.CreateNull() : JToken.FromObject(data), ["message"] = message });
        }

        /// <summary>Makes the posted seals for the key keySn (each given a signSn). data: SealResModel with the request as kept.</summary>
        public Reply AddSeals(JObject req)
        {
            lock (sync)
            {
                string keySn = Str(req, "keySn");
                JArray seals = req["seals"] as JArray;
                if (string.IsNullOrEmpty(keySn))
                {
                    return SealAnswer("1", null, "keySn不能为空");
                }
                if (seals == null || seals.Count == 0)
                {
                    return SealAnswer("1", null, "印章列表为空");
                }
                JObject kept = (JObject)req.DeepClone();
                kept["password"] = JValue.CreateNull();
                foreach (JObject seal in seals.OfType<JObject>())
                {
                    JObject record = (JObject)seal.DeepClone();
                    if (string.IsNullOrEmpty(Str(record, "signSn")))
                    {
                        record["signSn"] = Guid.NewGuid().ToString("N");
                    }
                    record["keySn"] = keySn;
                    record["userName"] = Str(req, "userName");
                    record["phone"] = Str(req, "phone");
                    record["isVirtual"] = Str(req, "isVirtual");
                    record["certBase64"] = Str(req, "certBase64");
                    Table("seals").Add(record);
                }
                kept["seals"] = new JArray(Table("seals").Where(s => Str(s, "keySn") == keySn).Select(SealInfo));
                Save();
                return SealAnswer("0", kept, "印章制作成功");
            }
        }

        /// <summary>Removes the seals of the key keySn. data: SealResModel with the number removed.</summary>
        public Reply DeleteSeals(JObject req)
        {
            lock (sync)
            {
                string keySn = Str(req, "keySn");
                if (string.IsNullOrEmpty(keySn))
                {
                    return SealAnswer("1", null, "keySn不能为空");
                }
                List<JToken> gone = Table("seals").Where(s => Str(s, "keySn") == keySn).ToList();
                foreach (JToken s in gone)
                {
                    s.Remove();
                }
                if (gone.Count > 0)
                {
                    Save();
                }
                return SealAnswer("0", gone.Count, "删除成功");
            }
        }

        /// <summary>The seals of the key keySn as SealResModel of SealInfoVo; 440 when it has none.</summary>
        public Reply ListSeals(JObject req)
        {
            lock (sync)
            {
                string keySn = Str(req, "keySn");
                List<JToken> seals = Table("seals").Where(s => !string.IsNullOrEmpty(keySn) && Str(s, "keySn") == keySn).Select(SealInfo).ToList();
                if (seals.Count == 0)
                {
                    return Reply.Empty("该锁未绑定印章");
                }
                return SealAnswer("0", seals, "查询成功");
            }
        }

        static JToken SealInfo(JToken record)
        {
            JObject vo = new JObject();
            foreach (string name in new[] { "signSn", "signName", "signImg", "signExt", "signWidth", "signHeight", "signType", "signDescription" })
            {
                vo[name] = record[name]?.DeepClone() ?? JValue.CreateNull();
            }
            return vo;
        }
        #endregion

        #region SMS
        /// <summary>Keeps the message for the number DestinationAddresses.</summary>
        public Reply SendSms(JObject req)
        {
            lock (sync)
            {
                Table("messages").Add(new JObject { ["tel"] = Str(req, "DestinationAddresses"), ["message"] = Str(req, "Message"), ["time"] = DateTime.Now.ToString(TimeFormat) });
                Save();
                return Reply.Ok(null, "发送成功");
            }
        }

        /// <summary>For a tester: the messages sent to tel, newest first.</summary>
        public Reply SmsList(string tel)
        {
            lock (sync)
            {
                List<JToken> list = Table("messages").Where(m => Str(m, "tel") == tel).Reverse().Select(m => m.DeepClone()).ToList();
                return list.Count > 0 ? Reply.Ok(list) : Reply.Empty();
            }
        }
        #endregion

        #region QR sessions of the mobile-certificate app
        /// <summary>body {type, data}: opens a session. data {uuid, type, data}.</summary>
        public Reply QrCreate(JObject req)
        {
            lock (sync)
            {
                QrSession s = new QrSession { uuid = Guid.NewGuid().ToString(), type = Str(req, "type"), data = Str(req, "data") ?? "", created = DateTime.Now };
                sessions[s.uuid] = s;
                return Reply.Ok(new JObject { ["uuid"] = s.uuid, ["type"] = s.type, ["data"] = s.data });
            }
        }

        /// <summary>An open session, or the answer that says why there is none.</summary>
        QrSession Open(string uuid, out Reply refusal)
        {
            refusal = null;
            if (uuid == null || !sessions.TryGetValue(uuid, out QrSession s))
            {
                refusal = Reply.Code(404, "二维码会话不存在");
                return null;
            }
            if (s.ended)
            {
                refusal = Reply.Code(504, "二维码会话已结束");
                return null;
            }
            if (DateTime.Now - s.created > TimeSpan.FromMinutes(qrMinutes))
            {
                refusal = Reply.Code(504, "二维码已过期，请刷新");
                return null;
            }
            return s;
        }

        /// <summary>The phone's latest answer {uuid, type, code, msg, data}; 440 while there is none.</summary>
        public Reply QrResult(string uuid)
        {
            lock (sync)
            {
                QrSession s = Open(uuid, out Reply refusal);
                if (s == null)
                {
                    return refusal;
                }
                if (s.answer == null)
                {
                    return Reply.Empty("等待手机端响应");
                }
                return Reply.Ok(s.answer);
            }
        }

        /// <summary>body {uuid, type, data} from the client: a new step for the phone, which clears its last answer; type "13" ends the session.</summary>
        public Reply QrUpdate(JObject req)
        {
            lock (sync)
            {
                QrSession s = Open(Str(req, "uuid"), out Reply refusal);
                if (s == null)
                {
                    return refusal;
                }
                string type = Str(req, "type");
                s.updates.Add(new JObject { ["type"] = type, ["data"] = Str(req, "data") ?? "", ["time"] = DateTime.Now.ToString(TimeFormat) });
                s.answer = null;
                s.ended = type == "13";
                return Reply.Ok(null);
            }
        }

        /// <summary>For a tester, in the phone's place: body {uuid, type, code, msg, data} becomes the session's answer.</summary>
        public Reply QrAnswer(JObject req)
        {
            lock (sync)
            {
                QrSession s = Open(Str(req, "uuid"), out Reply refusal);
                if (s == null)
                {
                    return refusal;
                }
                s.answer = req;
                return Reply.Ok(null);
            }
        }

        /// <summary>For a tester: the sessions, newest first, with what the client sent to each.</summary>
        public Reply QrList()
        {
            lock (sync)
            {
                List<JObject> list = sessions.Values.OrderByDescending(s => s.created).Select(s => new JObject
                {
                    ["uuid"] = s.uuid,
                    ["type"] = s.type,
                    ["data"] = s.data,
                    ["createTime"] = s.created.ToString(TimeFormat),
                    ["ended"] = s.ended,
                    ["answered"] = s.answer != null,
                    ["updates"] = s.updates.DeepClone()
                }).ToList();
                return list.Count > 0 ? Reply.Ok(list) : Reply.Empty();
            }
        }
        #endregion
    }
}

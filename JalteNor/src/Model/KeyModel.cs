/*
 * Nested description of a key. InfoKeyModel lists InfoRaModel entries in raList and carries a
 * PlugsModel in plugs, and each InfoRaModel lists InfoRaRegModel entries in zzList. Neither list
 * has an initializer, so both are null until assigned, unlike the lists in ConfigEntity.
 */
using System;
using System.Collections.Generic;

namespace JalteNor.Model
{
    public class InfoKeyModel
    {
        public string keyid { get; set; }
        public string keyProduct { get; set; }
        public string keyType { get; set; }
        public string vid { get; set; }
        public string pid { get; set; }
        public string keyName { get; set; }
        public string skfPath { get; set; }
        /// <summary>
        /// updateTime is a DateTime value, so an unset record reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime updateTime { get; set; }
        public string provider { get; set; }
        public List<InfoRaModel> raList { get; set; }
        public PlugsModel plugs { get; set; }
    }
    public class InfoRaModel
    {
        public string raid { get; set; }
        /// <summary>
        /// raOrgCode is the only numeric field in these three types and defaults to 0.
        /// </summary>
        public int raOrgCode { get; set; }
        public string raOrgName { get; set; }
        public string raOrgAddr { get; set; }
        public string caid { get; set; }
        public string raKeyword { get; set; }
        public string userKeyword { get; set; }
        public string caDriverPath { get; set; }
        public string clientName { get; set; }
        public string clientCode { get; set; }
        public string clientUrl { get; set; }
        public string clientType { get; set; }
        public List<InfoRaRegModel> zzList { get; set; }
    }
    public class InfoRaRegModel
    {
        public string id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// raId is plain text with no object reference to an InfoRaModel.
        /// </summary>
        public string raId { get; set; }
        public string value { get; set; }
        public string type { get; set; }
        public string delFlag { get; set; }
        public string trem { get; set; }
        public string tremname { get; set; }
    }
}

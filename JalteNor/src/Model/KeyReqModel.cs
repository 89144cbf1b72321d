/*
 * Shapes for a key's certificates and seal data. JHUKeyModel has no access modifier, so it is
 * internal to the assembly, while the other two types are public. JHUKeyModel points to a
 * SealListModel, which holds SealItemModel entries. Apart from those two links, every field is a
 * string or a list of strings.
 */
using System.Collections.Generic;

namespace JalteNor.Model
{
	/// <summary>
	/// JH-U key信息实体
	/// </summary>
	class JHUKeyModel
    {
        public string enccert { get; set; }
        public string signcert { get; set; }
        public string serialNumber { get; set; }
        public string keySN { get; set; }
        /// <summary>
        /// sealList starts null even though the list inside SealListModel starts empty, so a null
        /// check is needed at this level only.
        /// </summary>
        public SealListModel sealList { get; set; }
    }
    public class SealListModel
    {
        public List<SealItemModel> seallist { get; set; } = new List<SealItemModel>();
    }
    public class SealItemModel
    {
        public string algorithm { get; set; }// //签名数据时的签名算法标识
        public string createtime { get; set; }// 签章数据的签发时间
        /// <summary>
        /// Picture height and width are strings, so layout code has to parse them before doing any
        /// arithmetic.
        /// </summary>
        public string picheight { get; set; }// //印章图片高度
        public string pictype { get; set; }// //印模图片类型，暂只支持“PNG”
        public string picwidth { get; set; }// 印章图片宽度
        public string plaindata { get; set; }// //原文数据
        /// <summary>
        /// projectcode and sealsignercerts have no initializer and start null, unlike seallist.
        /// </summary>
        public List<string> projectcode { get; set; }// 印章关联的项目编号列表
        public string provider { get; set; }// //厂商标识
        public string sealid { get; set; }// //平台持章人唯一标识（身份证号、代码证号）
        public string sealmakercert { get; set; }// //印章制作机构数字证书
        public string sealname { get; set; }// 印章名称
        public string sealpic { get; set; }// 印章图片
        public List<string> sealsignercerts { get; set; }// 印章使用者证书链hex字符串
        public string sealtype { get; set; }// //印章类别
        public string signdata { get; set; }// //签名值
        public string username { get; set; }// 用户名
        public string validend { get; set; }// 印章有效期止
        public string validstart { get; set; }// 印章有效期起
        public string version { get; set; }// j //印章数据格式版本
        public string sealsbase64 { get; set; }
    }
}

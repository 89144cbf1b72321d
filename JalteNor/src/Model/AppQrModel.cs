using System.Collections.Generic;

namespace JalteNor.Model
{
    /// <summary>
    /// 移动证书二维码会话：创建时的返回、二维码内容，以及发给手机端的更新（type 11、12、13）
    /// </summary>
    public class AppQrModel
    {
        public string uuid { get; set; }
        public string type { get; set; }
        public string data { get; set; }
    }

    /// <summary>
    /// type 10：扫码登录。发出时带plainText（原文哈希的Base64），手机端返回appKeyId与签名证书
    /// </summary>
    public class AppLoginResModel
    {
        public string plainText { get; set; }
        public string appKeyId { get; set; }
        public string cert { get; set; }
    }

    /// <summary>
    /// 手机端type 11（加密证书与扩展项）、type 12（会话密钥）的返回
    /// </summary>
    public class AppFileResModel
    {
        public string appKeyId { get; set; }
        public string cert { get; set; }
        public string ext { get; set; }
        public string sessionKey { get; set; }
    }

    /// <summary>
    /// type 12：发给手机端的加密文件密钥（EncKey节点）
    /// </summary>
    public class AppFileEncDataModel
    {
        public string cipherKey { get; set; }
    }

    /// <summary>
    /// type 09：移动证书激活时手机端的返回
    /// </summary>
    public class AppJhResModel
    {
        public string appKeyId { get; set; }
        public string certBase64 { get; set; }
        public string encryptCertBase64 { get; set; }
        /// <summary>
        /// Starts as an empty list, so an answer without seals has Count 0.
        /// </summary>
        public List<SealInfoVo> seals { get; set; } = new List<SealInfoVo>();
    }
}

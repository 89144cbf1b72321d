namespace GGZYCryptLib
{
    /// <summary>
    /// 证书信息（USBKey 内证书或 Base64 证书解析所得）
    /// </summary>
    internal class CertificateX
    {
        /// <summary>证书 Base64（DER）</summary>
        public string Content { get; set; }
        public string Issuer { get; set; }
        public string Subject { get; set; }
        /// <summary>序列号（十六进制）</summary>
        public string SerialNumber { get; set; }
        /// <summary>生效时间 yyyy-MM-dd HH:mm:ss（本地时间）</summary>
        public string NotBeforeSystemTime { get; set; }
        /// <summary>到期时间 yyyy-MM-dd HH:mm:ss（本地时间）</summary>
        public string NotAfterSystemTime { get; set; }
        /// <summary>1-签名证书；2-加密证书</summary>
        public int KeyUsage { get; set; }
        /// <summary>密钥长度</summary>
        public int Keybits { get; set; }
        /// <summary>使用者密钥标识（十六进制）</summary>
        public string CertSubjectKeyID { get; set; }
        /// <summary>所在 USBKey 的硬件序列号</summary>
        public string DeviceSN { get; set; }
    }
}

/*
 * A plain holder of the three owner fields also found on ENCRYPTED_KEY_ENVELOPE_XML; it has no
 * behavior.
 */
namespace GGZYCryptLib
{
    /// <summary>
    /// 密钥信封文件的归属：机构代码、加密用户类型、身份证号hash
    /// </summary>
    internal class EnvelopBean
    {
        public string ORG_CODE { get; set; }
        public string ENCRYPTION_USER_TYPE { get; set; }
        public string ID_CARD_HASH { get; set; }
    }
}

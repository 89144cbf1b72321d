/*
 * Holds the key data for one encrypted file in a CA share envelope. The property names match the
 * XML elements the example reads, such as ENCRYPTION_KEY and ENCRYPTED_FILE.
 */
namespace GGZYCryptLib
{
    /// <summary>
    /// CA共享密钥信封中一个文件的密钥数据
    /// </summary>
    internal class ENCRYPTED_KEY_DATA_ENVELOPE
    {
        public string ENCRYPTED_KEY_DATA_ENVELOPE_ID { get; set; }
        public string SOURCE_FILE { get; set; }
        public string ENCRYPTED_FILE { get; set; }
        public string AWAITING_ENCRYPTION_FILE_HASH { get; set; }
        public string ENCRYPTION_CERT_SN { get; set; }
        public string CA_ORG_CODE { get; set; }
        public string SYMMETRIC_KEY_ALGORITHM { get; set; }
        public string PUBLIC_KEY_ALGORITHM { get; set; }
        /// <summary>
        /// In the example, this value decrypted with the PIN is the session key for the named
        /// encrypted file.
        /// </summary>
        public string ENCRYPTION_KEY { get; set; }
    }
}

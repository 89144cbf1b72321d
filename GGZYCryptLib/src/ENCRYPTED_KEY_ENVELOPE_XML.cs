/*
 * Holds the envelope-level owner fields and one ENCRYPTED_KEY_DATA_ENVELOPE for each file in a CA
 * share envelope.
 */
using System.Collections.Generic;

namespace GGZYCryptLib
{
    /// <summary>
    /// CA共享密钥信封（XML）
    /// </summary>
    internal class ENCRYPTED_KEY_ENVELOPE_XML
    {
        public string ORG_CODE { get; set; }
        public string ID_CARD_HASH { get; set; }
        public string ENCRYPTION_USER_TYPE { get; set; }
        public string TRADING_SYSTEM_CODE { get; set; }
        public List<ENCRYPTED_KEY_DATA_ENVELOPE> ENCRYPTED_KEY_DATA_ENVELOPE_LIST { get; set; }
    }
}

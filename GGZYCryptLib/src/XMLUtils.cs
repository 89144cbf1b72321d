/*
 * Builds an encrypted-key envelope as an XML document from xmlData, saves it under sBasePath and
 * appends the saved path to the caller's list of files to compress. Header fields and entries come
 * from xmlData, but the file name comes from the separate envelope object.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace GGZYCryptLib
{
    internal static class XMLUtils
    {
        /// <summary>
        /// 生成CA共享密钥信封 XML 文件（sBasePath 下，以 EnvelopBean 命名），并加入待压缩文件列表
        /// </summary>
        public static bool MakeXmlEnvelope(List<string> encryptFilesPath, EnvelopBean envelope, ENCRYPTED_KEY_ENVELOPE_XML xmlData, string sBasePath)
        {
            XElement list = new XElement("ENCRYPTED_KEY_DATA_ENVELOPE_LIST");
            foreach (ENCRYPTED_KEY_DATA_ENVELOPE item in xmlData.ENCRYPTED_KEY_DATA_ENVELOPE_LIST)
            {
                XElement node = new XElement("ENCRYPTED_KEY_DATA_ENVELOPE");
                // Each public property of ENCRYPTED_KEY_DATA_ENVELOPE becomes a child element with
                // the property's name, in reflection order, and a null value is written as an
                // empty element, so adding a property to that class adds a tag here.
                foreach (var p in typeof(ENCRYPTED_KEY_DATA_ENVELOPE).GetProperties())
                    node.Add(new XElement(p.Name, p.GetValue(item) ?? ""));
                list.Add(node);
            }
            XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                new XElement("ENCRYPTED_KEY_ENVELOPE",
                    new XElement("ORG_CODE", xmlData.ORG_CODE ?? ""),
                    new XElement("ID_CARD_HASH", xmlData.ID_CARD_HASH ?? ""),
                    new XElement("ENCRYPTION_USER_TYPE", xmlData.ENCRYPTION_USER_TYPE ?? ""),
                    new XElement("TRADING_SYSTEM_CODE", xmlData.TRADING_SYSTEM_CODE ?? ""),
                    list));
            // The path is plain concatenation, so sBasePath needs its trailing separator; e.g.
            // base C:\out\, ORG_CODE A1, type 2 and hash H give C:\out\A1_2_H.xml.
            string xmlPath = sBasePath + envelope.ORG_CODE + "_" + envelope.ENCRYPTION_USER_TYPE + "_" + envelope.ID_CARD_HASH + ".xml";
            doc.Save(xmlPath);
            encryptFilesPath.Add(xmlPath);
            // The result is true whenever Save did not throw, and a write failure escapes as an
            // exception instead of a false result.
            return true;
        }
    }
}

// Stand-in for the USB key's SKF driver certificate enumeration (the driver DLL named by skfPath):
// reads the signing and encryption certificates of the plugged soft token (see SoftToken.cs).
using System.Collections.Generic;

namespace GGZYCryptLib
{
    internal class CertificateCollectionX
    {
        /// <summary>SKF 驱动文件（ggzy.json 的 skfPath）</summary>
        public string ProviderModuleName { get; set; }

        public List<CertificateX> lisCertificateX { get; private set; } = new List<CertificateX>();

        public int Size => lisCertificateX.Count;

        /// <summary>读取 UKey 内证书，返回证书个数（0 为未读到）</summary>
        public int Load()
        {
            lisCertificateX.Clear();
            SoftToken token = SoftToken.Open(ProviderModuleName);
            if (token == null)
                return 0;
            foreach (var cert in new[] { token.SignCert, token.EncCert })
            {
                if (cert == null)
                    continue;
                CertificateX certX = X509Helper.GetCertInfo(System.Convert.ToBase64String(cert.GetEncoded()));
                certX.DeviceSN = token.Serial;
                lisCertificateX.Add(certX);
            }
            return Size;
        }

        public CertificateX GetAt(int index)
        {
            return lisCertificateX[index];
        }
    }
}

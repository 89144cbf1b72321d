// Stand-in for the mobile-CA app DLL (dllPath in ggzyApp.json): its HRECCEncrypt / ECCEncrypt
// encrypt the session key to the phone's certificate, whose private key stays on the phone.
// Done here with the certificate's public key (RSA PKCS#1 v1.5 or SM2 C1C3C2, Base64).
namespace GGZYCryptLib
{
    internal class AppHelper
    {
        public string HRECCEncrypt(string dllPath, string sData, string sCert)
        {
            return CryptoHelper.EncStr4BC(sData, sCert);
        }

        public string ECCEncrypt(string dllPath, string sData, string sCert, string ext1, string ext2)
        {
            return CryptoHelper.EncStr4BC(sData, sCert);
        }
    }
}

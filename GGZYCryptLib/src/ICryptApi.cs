/*
 * Declares no members; its contract comes wholly from IGGZY_CryptLibApi.
 */
using System.Security.Cryptography.X509Certificates;
namespace GGZYCryptLib
{
    public interface ICryptApi:IGGZY_CryptLibApi
    {
    }
}

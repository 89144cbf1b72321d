/*
 * Declares an interface with no members in the library namespace.
 */
using System.Security.Cryptography.X509Certificates;
namespace GGZYCryptLib
{
    public interface ICAShare
    {
    }
}

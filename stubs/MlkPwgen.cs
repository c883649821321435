// Stand-in for the MlkPwgen password generator package, which no registry here serves. It holds
// only the one call this program makes: a random password of the given length.
using System.Linq;
using System.Security.Cryptography;

namespace MlkPwgen
{
    public static class PasswordGenerator
    {
        private const string Alphanumerics = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789";

        public static string Generate(int length)
        {
            return new string(Enumerable.Range(0, length)
                .Select(_ => Alphanumerics[RandomNumberGenerator.GetInt32(Alphanumerics.Length)]).ToArray());
        }
    }
}

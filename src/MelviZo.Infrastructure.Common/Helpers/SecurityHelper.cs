/*
 * Appends the salt to the password, hashes the UTF-8 bytes with MD5, and returns the digest as hex
 * text.
 */
using System.Security.Cryptography;
using System.Text;

namespace MelviZo.Infrastructure.Common.Helpers
{
    public static class SecurityHelper
    {
        public static string GetPasswordHash(string password, string salt)
        {
            using (var md5 = MD5.Create())
            {
                var pass = Encoding.UTF8.GetBytes(password + salt);

                // MD5 gives 16 bytes, and "X2" writes each as two uppercase hex digits, making a
                // 32-character string.
                var hash = md5.ComputeHash(pass);
                var hashPass = new StringBuilder();

                for (int i = 0; i < hash.Length; i++)
                {
                    hashPass.Append(hash[i].ToString("X2"));
                }

                return hashPass.ToString();
            }
        }
    }
}

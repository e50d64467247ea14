using System;
using System.Security.Cryptography;
using System.Text;

namespace SeltaVia.Tool.LteQuery
{
    public static class Crypt
    {
        /// <summary>
        /// Lowercase hex HMAC-SHA256 of the username keyed with the password; null when either is
        /// missing.
        /// </summary>
        public static string GetLoginAuthkey(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return null;

            byte[] hash = HMACSHA256.HashData(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes(username));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}

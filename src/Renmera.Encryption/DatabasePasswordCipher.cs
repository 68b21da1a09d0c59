using System;
using System.Security.Cryptography;
using System.Text;

namespace Renmera.Encryption
{
    /// <summary>
    /// The database password kept in the INI file: AES-256 (ECB, PKCS7) under the fixed key below, in base64.
    /// </summary>
    public static class DatabasePasswordCipher
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("Renmera.Database.Password.Key.v1");

        public static string Decrypt(string cipherText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(cipherText), PaddingMode.PKCS7));
            }
        }
    }
}

/*
 * Hashes a password with PBKDF2 over SHA-512 under a fresh random 16-byte salt, giving a 64-byte
 * key. A password is checked by deriving the key again with the salt and round count stored in the
 * hash.
 */
using System;
using System.Security.Cryptography;

namespace Renmera.Encryption
{
    /// <summary>
    /// Password hashes stored as <c>PBKDF2-HMAC-SHA-512:iterations:salt:hash</c>, salt and hash in base64.
    /// </summary>
    public class Password : IPassword
    {
        private const string Scheme = "PBKDF2-HMAC-SHA-512";
        private const int Iterations = 100000;

        public string HashPassword(string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            return string.Join(":", Scheme, Iterations, Convert.ToBase64String(salt), Convert.ToBase64String(Derive(password, salt, Iterations)));
        }

        public bool VerifyPassword(string hash, string password)
        {
            string[] parts = hash.Split(':');
            // Uses the stored round count rather than the constant, so hashes made with another
            // count still verify; the keys are compared in a time that does not depend on where
            // they differ.
            return parts[0] == Scheme && CryptographicOperations.FixedTimeEquals(
                Convert.FromBase64String(parts[3]), Derive(password, Convert.FromBase64String(parts[2]), int.Parse(parts[1])));
        }

        private static byte[] Derive(string password, byte[] salt, int iterations)
        {
            return Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA512, 64);
        }
    }
}

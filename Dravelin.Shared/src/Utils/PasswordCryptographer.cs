/*
 * Turns a password into the Base64 text of its Rijndael encryption and back again. The key and IV
 * are derived the same way on every call from constants only, so any part of the product can
 * decrypt what another part encrypted.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Dravelin.Shared.Utils
{
    /// <summary>
    /// Reversible encryption of stored passwords, readable by every part of the product (the
    /// client stores a proxy password that the server uses).
    /// </summary>
    public static class PasswordCryptographer
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("Dravelin.Shared");

        private static SymmetricAlgorithm CreateAlgorithm()
        {
            Rijndael algorithm = Rijndael.Create();
            // Rfc2898DeriveBytes is PBKDF2, here with 1000 iterations. Successive GetBytes calls
            // continue one output stream, so the key is its first 32 bytes and the IV the next 16.
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(typeof(PasswordCryptographer).FullName, Salt, 1000);
            algorithm.Key = key.GetBytes(32);
            algorithm.IV = key.GetBytes(16);
            return algorithm;
        }

        public static string EncryptPassword(string password)
        {
            using (SymmetricAlgorithm algorithm = CreateAlgorithm())
            using (ICryptoTransform encryptor = algorithm.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(password);
                // With the default PKCS7 padding a 5-byte password fills one 16-byte block, giving
                // 24 Base64 characters, while a 16-byte password grows to 32 bytes.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string DecryptPassword(string encryptedPassword)
        {
            using (SymmetricAlgorithm algorithm = CreateAlgorithm())
            using (ICryptoTransform decryptor = algorithm.CreateDecryptor())
            {
                byte[] encrypted = Convert.FromBase64String(encryptedPassword);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length));
            }
        }
    }
}

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Updater
{
    /// <summary>
    /// Reads and writes the licence-key file: the key the user typed, AES-encrypted with a key
    /// derived from a password and a salt (both given by the caller), stored as Base64 text.
    /// </summary>
    internal static class LicenseKeyCipher
    {
        public static string Encrypt(object text, object password, object salt)
        {
            using (Aes aes = CreateAes((string)password, (string)salt))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes((string)text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(object base64, object password, object salt)
        {
            using (Aes aes = CreateAes((string)password, (string)salt))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String((string)base64);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static Aes CreateAes(string password, string salt)
        {
            byte[] saltBytes;
            using (SHA256 sha = SHA256.Create())
                saltBytes = sha.ComputeHash(Encoding.UTF8.GetBytes(salt));
            using (var derived = new Rfc2898DeriveBytes(password, saltBytes, 1000))
            {
                Aes aes = Aes.Create();
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
                return aes;
            }
        }
    }
}

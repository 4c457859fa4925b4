using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QRCodeScanner
{
    /// <summary>
    /// Sifrovani ulozenych hesel v nastaveni pevnym klicem aplikace (AES, vystup Base64).
    /// </summary>
    public class SimplerAES
    {
        /// <summary>
        /// AES takes only 16, 24 or 32 byte keys and a 16 byte IV. Changing either makes stored
        /// values fail to decrypt.
        /// </summary>
        private static readonly byte[] key = Encoding.ASCII.GetBytes("QRCodeScanner-nastaveni-2019-key");
        private static readonly byte[] vector = Encoding.ASCII.GetBytes("QRCS-hesla-iv-16");

        public string Encrypt(string text)
        {
            // Default CBC with PKCS7 padding: 5 bytes of text give 16 bytes of ciphertext, so 24
            // Base64 characters.
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(key, vector))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public string Decrypt(string encrypted)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(key, vector))
            {
                // Bad Base64 throws FormatException; a wrong key or padding throws
                // CryptographicException.
                byte[] data = Convert.FromBase64String(encrypted);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}

/*
 * Encrypts a string into Base64 text and decrypts such text back, using AES with one fixed key and
 * IV built from the two constants. Both methods chain Aes, CryptoStream and a StreamWriter or
 * StreamReader over a MemoryStream. Because the IV never changes, the same plaintext always yields
 * the same ciphertext, and text only decrypts when it was encrypted with these same constants.
 */
using System;
using Firebase.Auth;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Aid.AgriBusNavi
{
    public static class AidCryptoUtility
    {
        /// <summary>
        /// The UTF-8 byte length of KEY must be 16, 24 or 32, and that of IV must be 16, or
        /// CreateEncryptor and CreateDecryptor throw.
        /// </summary>
        private static readonly string KEY = "PLACEHOLDER_AES_KEY_32_CHARS_XXX"; // 256 bits 32文字
        private static readonly string IV = "PLACEHOLDER_IV16"; // 128 bits 16文字

        public static string Encrypt(string targetString)
        {
            byte[] key = Encoding.UTF8.GetBytes(KEY);
            byte[] iv = Encoding.UTF8.GetBytes(IV);

            string encryptedString = string.Empty;

            using (var aes = Aes.Create())
            {
                using (var encryptor = aes.CreateEncryptor(key, iv))
                {
                    using (var ms = new MemoryStream())
                    {
                        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            using (var sw = new StreamWriter(cs))
                            {
                                sw.Write(targetString);
                            }
                        }

                        // ToArray runs only after the writer and CryptoStream are disposed,
                        // because disposing them flushes the final padded block. With the default
                        // PKCS7 padding, 3 bytes of text become 16 bytes (24 Base64 characters),
                        // and 16 bytes become 32. An empty or null input still yields one 16-byte
                        // block.
                        encryptedString = Convert.ToBase64String(ms.ToArray());
                    }
                }
            }

            return encryptedString;
        }


        public static string Decrypt(string encryptedString)
        {
            byte[] key = Encoding.UTF8.GetBytes(KEY);
            byte[] iv = Encoding.UTF8.GetBytes(IV);

            string decryptedString = string.Empty;

            // Input that is not Base64 throws FormatException here; a mismatched key or damaged
            // data usually fails later, with a CryptographicException while reading.
            byte[] encryptedBytes = Convert.FromBase64String(encryptedString);
            using (var aes = Aes.Create())
            {
                using (var decryptor = aes.CreateDecryptor(key, iv))
                {
                    using (var ms = new MemoryStream(encryptedBytes))
                    {
                        using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        {
                            using (var sr = new StreamReader(cs))
                            {
                                decryptedString = sr.ReadToEnd();
                            }
                        }
                    }
                }
            }

            return decryptedString;
        }

    }
}

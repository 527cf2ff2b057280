/*
 * Provides string extension methods that encrypt text to Base64 and decrypt it back with Rijndael,
 * taking both key and IV from a password and salt. Both directions call the same derivation with
 * the algorithm's default sizes. Each call builds a new algorithm object, so nothing is shared
 * between calls, and the same password and salt always give the same key and IV. With the default
 * 256-bit key and 128-bit block, that is 32 bytes of key and then 16 bytes of IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Aid.Utility {
    public static class CryptUtility {
        public static String EncryptString(this String sourceString, String password, String passwordSalt) {
            RijndaelManaged cryproAlgorism = new RijndaelManaged();
            byte[] key, iv;
            GenerateKeyFromPassword(password, passwordSalt, cryproAlgorism.KeySize, out key,
            cryproAlgorism.BlockSize, out iv);
            cryproAlgorism.Key = key;
            cryproAlgorism.IV = iv;
            byte[] source = Encoding.UTF8.GetBytes(sourceString);
            byte[] encryptedBytes;
            using (ICryptoTransform transform = cryproAlgorism.CreateEncryptor()) {
                // With the default PKCS7 padding, input is padded to whole 16-byte blocks, so
                // "abc" (3 bytes) becomes one block, which is 24 Base64 characters.
                encryptedBytes = transform.TransformFinalBlock(source, 0, source.Length);
            }
            return Convert.ToBase64String(encryptedBytes);
        }

        public static String DecryptString(this String sourceString, String password, String passwordSalt) {
            RijndaelManaged cryproAlgorism = new RijndaelManaged();
            byte[] key, iv;
            GenerateKeyFromPassword(password, passwordSalt, cryproAlgorism.KeySize, out key,
            cryproAlgorism.BlockSize, out iv);
            cryproAlgorism.Key = key;
            cryproAlgorism.IV = iv;
            byte[] source = Convert.FromBase64String(sourceString);
            byte[] plainBytes;
            using (ICryptoTransform transform = cryproAlgorism.CreateDecryptor()) {
                plainBytes = transform.TransformFinalBlock(source, 0, source.Length);
            }
            return Encoding.UTF8.GetString(plainBytes);
        }

        private static void GenerateKeyFromPassword(String password, String passwordSalt, int keySize, out byte[] key, int blockSize, out byte[] iv) {
            var salt = Encoding.UTF8.GetBytes(passwordSalt);
            // The salt must be at least 8 UTF-8 bytes, not characters, so four two-byte characters
            // pass.
            if (salt.Length < 8) {
                throw new ArgumentException(
                        "Length of password salt should be equal or more than 8 bytes.");
            }
            Rfc2898DeriveBytes keySpec = new Rfc2898DeriveBytes(password, salt) {
                IterationCount = 1000
            };
            // Key and IV are read one after the other from one PBKDF2 stream, so swapping these
            // two lines would change both values and make existing ciphertext fail to decrypt.
            key = keySpec.GetBytes(keySize / 8);
            iv = keySpec.GetBytes(blockSize / 8);
        }
    }
}

/*
 * Encrypts text to Base64 and decrypts it back, using AES in CBC mode with a key derived from a
 * passphrase. XE and XD choose the passphrase: either the product identifier from KeyConstants or
 * the caller's eK, each prefixed with ARBD. They then hand off to Encrypt or DeCrypt, which repeat
 * the same derivation settings so one reverses the other. Any failure is reported as an empty
 * string.
 */
using Analitico.Constants;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Analitico.Helpers
{
    internal static class Encription
    {
        /// <summary>
        /// Returns empty for null or empty input and for any exception, so an empty result does not
        /// tell the caller whether encryption failed. When the text ends with Environment.NewLine,
        /// its last character is removed first.
        /// </summary>
        internal static string XE(string txt, string eK = "")
        {
            try
            {
                if (string.IsNullOrEmpty(txt))
                {
                    return "";
                };

                if (txt.EndsWith(Environment.NewLine))
                {
                    txt = txt.Remove(txt.Length - 1);
                }

                // Encrypt checks for the ARBD prefix, so a key built here always passes that
                // check.
                string key = "ARBD" + KeyConstants.internalProductsIdentifierV2;
                if (eK != "" & eK != string.Empty)
                {
                    key = "ARBD" + eK;
                }
                
                return Encrypt(txt, key);
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Mirrors XE: both methods need the same key choice and input trimming, or text encrypted
        /// by one cannot be read by the other. Invalid Base64 or a wrong key ends in the catch and
        /// yields an empty string.
        /// </summary>
        internal static string XD(string txt, string eK = "")
        {
            try
            {
                if (string.IsNullOrEmpty(txt))
                {
                    return "";
                };

                if (txt.EndsWith(Environment.NewLine))
                {
                    txt = txt.Remove(txt.Length - 1);
                };

                string key = "ARBD" + KeyConstants.internalProductsIdentifierV2;
                if (eK != "" & eK != string.Empty)
                {
                    key = "ARBD" + eK;
                }

                return DeCrypt(txt, key);
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string Encrypt(string orgTxt, string key = "CRYPTER")
        {
            if (!key.StartsWith("ARBD"))
            {
                return string.Empty;
            }

            var passphrase = key;
            string interKey = "SALT_PLACEHOLDER";
            string hashAlgorithm = "SHA1";
            int passwordIterations = 2;
            string initialVector = "@1B2c3D4e5F6g7H8";
            int keySize = 256;
            byte[] initialVectorBytes = Encoding.ASCII.GetBytes(initialVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(interKey);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(orgTxt);

            // SHA1 with two iterations turns the passphrase and salt into 32 bytes (256 / 8),
            // which is the AES-256 key. DeCrypt must use the same salt, hash, iteration count and
            // size to get the same key.
            PasswordDeriveBytes password = new PasswordDeriveBytes(passphrase, saltValueBytes, hashAlgorithm, passwordIterations);
            byte[] keyBytes = password.GetBytes(keySize / 8);
            // RijndaelManaged defaults to a 128-bit block, and the 16 ASCII characters of the
            // initial vector give the 16-byte IV it needs. With a fixed IV, the same text and key
            // always produce the same output.
            ICryptoTransform _encryptor = new RijndaelManaged { Mode = CipherMode.CBC }.CreateEncryptor(keyBytes, initialVectorBytes);
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, _encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // FlushFinalBlock writes the final padded block; without it, memoryStream.ToArray
            // would miss the last partial block.
            cryptoStream.FlushFinalBlock();
            byte[] cipherTextBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();

            string cryptoTxt = Convert.ToBase64String(cipherTextBytes);

            // Dispose objects when not used anymore

            _encryptor.Dispose();
            memoryStream.Dispose();
            cryptoStream.Dispose();

            // Return encrypted string
            return cryptoTxt;
        }


        private static string DeCrypt(string cryptoTxt, string key = "DECRYPTER")
        {
            if (!key.StartsWith("ARBD"))
            {
                return string.Empty;
            }

            var passphrase = key;
            string interKey = "SALT_PLACEHOLDER";
            string hashAlgorithm = "SHA1";
            int passwordIterations = 2;
            string initialVector = "@1B2c3D4e5F6g7H8";
            int keySize = 256;
            byte[] initialVectorBytes = Encoding.ASCII.GetBytes(initialVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(interKey);
            byte[] cipherTextBytes = Convert.FromBase64String(cryptoTxt);

            PasswordDeriveBytes password = new PasswordDeriveBytes(passphrase, saltValueBytes, hashAlgorithm, passwordIterations);
            byte[] keyBytes = password.GetBytes(keySize / 8);
            ICryptoTransform _decryptor = new RijndaelManaged { Mode = CipherMode.CBC }.CreateDecryptor(keyBytes, initialVectorBytes);
            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);
            CryptoStream cryptoStream = new CryptoStream(memoryStream, _decryptor, CryptoStreamMode.Read);
            // Padded ciphertext is never shorter than its plaintext, so a buffer of the ciphertext
            // length is enough. The loop keeps reading because one Read may return fewer bytes
            // than remain.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];
            int decryptedByteCount = 0;
            int readCount;
            while ((readCount = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
            {
                decryptedByteCount += readCount;
            }
            memoryStream.Close();
            cryptoStream.Close();
            string orgTxt = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
            // Dispose objects when not used anymore
            _decryptor.Dispose();
            memoryStream.Dispose();
            cryptoStream.Dispose();
            // Return decrypted string
            return orgTxt;
        }
    }
}

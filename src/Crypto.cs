/*
 * Encrypts config table values with AES under a key and IV derived once from fixed texts. Because
 * the same key comes back every run, stored values stay readable later. EncryptAES turns UTF-8
 * text into Base64 cipher text, and DecryptAES reverses it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Rendator
{
    /// <summary>
    /// AES for the values of the config table: text in, Base64 out, and back. Null stays null.
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// A SHA-256 hash is 32 bytes long, so the cipher runs as AES-256.
        /// </summary>
        static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Rendator.ConfigTable.Key"));
        /// <summary>
        /// An MD5 hash is 16 bytes long, which is the AES block size an IV must match.
        /// </summary>
        static readonly byte[] IV = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("Rendator.ConfigTable.IV"));

        public static string EncryptAES(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(Key, IV))
            {
                var input = Encoding.UTF8.GetBytes(plainText);
                // Aes defaults to CBC with PKCS7 padding, so 5 bytes of text become one 16-byte
                // block, written as 24 Base64 characters.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(input, 0, input.Length));
            }
        }

        public static string DecryptAES(string cipherText)
        {
            if (cipherText == null)
            {
                return null;
            }
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(Key, IV))
            {
                // Input that is not Base64 throws FormatException here, and nothing in this method
                // catches it.
                var input = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(input, 0, input.Length));
            }
        }
    }
}

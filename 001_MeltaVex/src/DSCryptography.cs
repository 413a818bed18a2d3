/*
 * Encrypts and decrypts strings with AES-256 in CBC mode through the OpenSSL wrapper, using one
 * fixed key and IV so that Decrypt reverses Encrypt: the text is turned into UTF-8 bytes,
 * encrypted and returned as Base64, and Decrypt runs those steps backwards.
 */
using OpenSSL.Crypto;
using System;
using System.Text;

namespace MeltaVex
{
    internal static class DSCryptography
    {
        static byte[] _iv = Encoding.UTF8.GetBytes("CHANGE_ME_IV_16B");
        static byte[] _key = Encoding.UTF8.GetBytes("CHANGE_ME_KEY_32_BYTES_LONG_0000");
        static Cipher _cipher = OpenSSL.Crypto.Cipher.AES_256_CBC;
        // Encrypt a string into a Base64 string
        internal static string Encrypt(string text)
        {
            using (CipherContext cipherContext = new CipherContext(_cipher))
            {
                var textBytes = Encoding.UTF8.GetBytes(text);
                var encryptedText = cipherContext.Crypt(textBytes, _key, _iv, true);
                return Convert.ToBase64String(encryptedText);
            }
        }
        // Decrypt a Base64 string into a string
        internal static string Decrypt(string encryptedData)
        {
            using (CipherContext cipherContext = new CipherContext(_cipher))
            {
                // Input that is not valid Base64 throws a FormatException before any decryption is
                // tried.
                var encryptedBytes = Convert.FromBase64String(encryptedData);
                var decryptedBytes = cipherContext.Decrypt(encryptedBytes, _key, _iv);
                return Encoding.UTF8.GetString(decryptedBytes);
            }
        }
    }
}

// Stand-in for ManagedOpenSsl's OpenSSL.Crypto (not served by any registry): only the members this
// project calls, handing the work on to System.Security.Cryptography.Aes.
using System;
using System.Security.Cryptography;

namespace OpenSSL.Crypto
{
    public class Cipher
    {
        public static readonly Cipher AES_256_CBC = new Cipher(256, CipherMode.CBC);

        internal readonly int KeySize;
        internal readonly CipherMode Mode;

        private Cipher(int keySize, CipherMode mode)
        {
            KeySize = keySize;
            Mode = mode;
        }
    }

    public class CipherContext : IDisposable
    {
        private readonly Cipher cipher;

        public CipherContext(Cipher cipher)
        {
            this.cipher = cipher;
        }

        // Each call is a whole message (PKCS7 padding), as OpenSSL's EVP one-shot gives it.
        public byte[] Crypt(byte[] input, byte[] key, byte[] iv, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = cipher.KeySize;
                aes.Mode = cipher.Mode;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv))
                {
                    return transform.TransformFinalBlock(input, 0, input.Length);
                }
            }
        }

        public byte[] Decrypt(byte[] input, byte[] key, byte[] iv)
        {
            return Crypt(input, key, iv, false);
        }

        public void Dispose()
        {
        }
    }
}

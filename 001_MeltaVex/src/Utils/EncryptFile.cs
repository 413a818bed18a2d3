/*
 * Encrypts a file in fixed 8096-byte chunks with AES-256-CBC and decrypts it again. Encrypt
 * derives a key from the file's MD5 (or a supplied hash) and encrypts each chunk as its own
 * ciphertext. It returns an FwEncrypt holding the hash text and the ciphertext size of one full
 * chunk. DecryptStream rebuilds the same key from that hash and reads ciphertext in pieces of that
 * size, so each piece lines up with one encrypted chunk. The static IV and cipher are shared by
 * both directions and must match.
 */
using log4net;
using System;
using System.IO;
using System.Text;
using MeltaVex.Domain;
using System.Linq;
using OpenSSL.Crypto;

namespace MeltaVex.Utils
{
    public class EncryptFile
    {
        public static ILog log = LogManager.GetLogger(typeof(EncryptFile));
        private static byte[] _iv = Encoding.UTF8.GetBytes("IV_PLACEHOLDER16");
        private static Cipher _cipher = Cipher.AES_256_CBC;

        /// <summary>
        /// Hashes the MD5 bytes followed by a fixed suffix and uses the UTF-8 bytes of the
        /// resulting string as the key, so the same hash always gives the same key.
        /// </summary>
        private static byte[] getKey(byte[] md5)
        {
            return Encoding.UTF8.GetBytes(MD5Ex.ComputeMd5String(md5.Concat(Encoding.UTF8.GetBytes("KEY_PLACEHOLDER")).ToArray()));
        }

        public static FwEncrypt Encrypt(string inputFile, string outputFile, string hash = null)
        {
            FwEncrypt fe = new FwEncrypt();
            try
            {
                // A supplied hash is a list of comma-separated decimal byte values, so "12,255,3"
                // becomes the bytes 12, 255 and 3; fe.Hash below is stored in this same format.
                byte[] md5 = hash == null ? MD5Ex.GetFileMd5Hash(inputFile) : hash.Split(',').Select(x => (byte)Convert.ToInt32(x)).ToArray();
                fe.Hash = string.Join(",", md5);
                byte[] key = getKey(md5);

                using (CipherContext cipherContext = new CipherContext(_cipher))
                {
                    using FileStream fsInput = new FileStream(inputFile, FileMode.Open);
                    using FileStream fsOutput = new FileStream(outputFile, FileMode.Create);

                    byte[] buffer = new Byte[8096];
                    int bytesRead;
                    bool first_block = true;
                    while ((bytesRead = fsInput.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        byte[] encryptedString;
                        // A short read is copied out so that only the bytes actually read get
                        // encrypted, not leftover contents of the buffer.
                        if (bytesRead < 8096)
                        {
                            byte[] new_buffer = new Byte[bytesRead];
                            Array.Copy(buffer, 0, new_buffer, 0, new_buffer.Length);
                            encryptedString = cipherContext.Crypt(new_buffer, key, _iv, true);
                        }
                        else
                        {
                            encryptedString = cipherContext.Crypt(buffer, key, _iv, true);
                            if (first_block)
                            {
                                // Taken once from the first full chunk, since every full chunk
                                // encrypts to the same length; decryption reads in steps of this
                                // size.
                                fe.Block = encryptedString.Length;
                                first_block = false;
                            }
                        }
                        fsOutput.Write(encryptedString, 0, encryptedString.Length);
                    }
                    fsOutput.Close();
                    fsInput.Close();
                }
                return fe;
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            // Any failure is logged and reported to the caller as null instead of being thrown.
            return null;
        }

        /// <summary>
        /// Opens both files and hands them on, because DecryptStream never closes the streams it is
        /// given.
        /// </summary>
        public static void Decrypt(string inputFile, string outputFile, FwEncrypt fe)
        {
            using FileStream fsInput = new FileStream(inputFile, FileMode.Open);
            using FileStream fsOutput = new FileStream(outputFile, FileMode.Create);
            DecryptStream(fsInput, fsOutput, fe);
            fsOutput.Close();
            fsInput.Close();
        }

        public static void DecryptStream(Stream input, Stream output, FwEncrypt fe)
        {
            try
            {
                // Used when Block is zero, for example for a file shorter than one chunk. Because
                // 8096 is a multiple of 16, padding adds a full 16-byte block, giving 8112.
                int block = fe.Block > 0 ? fe.Block : 8112; 
                byte[] key = getKey(fe.Hash.Split(',').Select(x => (byte)Convert.ToInt32(x)).ToArray());

                using (CipherContext cipherContext = new CipherContext(_cipher))
                {
                    byte[] buffer = new Byte[block];
                    int bytesRead;
                    while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        byte[] decryptedString;
                        // The final piece of ciphertext is usually shorter, so it is trimmed and
                        // padding is checked on the right bytes.
                        if (bytesRead < block)
                        {
                            byte[] new_buffer = new Byte[bytesRead];
                            Array.Copy(buffer, 0, new_buffer, 0, new_buffer.Length);
                            decryptedString = cipherContext.Decrypt(new_buffer, key, _iv);
                        }
                        else
                        {
                            decryptedString = cipherContext.Decrypt(buffer, key, _iv);
                        }
                        output.Write(decryptedString, 0, decryptedString.Length);
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike Encrypt, errors here are logged and then rethrown.
                log.Error(e);
                throw;
            }
        }
    }
}

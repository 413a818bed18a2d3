/*
 * Computes MD5 digests. It gives uppercase hex text for a byte array or for a UTF-8 string, and
 * raw hash bytes for a file's contents.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MeltaVex.Utils
{
    public static class MD5Ex
    {
        public static string ComputeMd5String(byte[] input)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                // Each byte becomes two uppercase hex digits, so the text is always 32 characters
                // long; for example, byte 0x0A gives "0A".
                foreach (byte b in md5.ComputeHash(input))
                    sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        public static string ComputeMd5String(string input)
        {
            return ComputeMd5String(Encoding.UTF8.GetBytes(input));
        }

        public static byte[] GetFileMd5Hash(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
                return md5.ComputeHash(stream);
        }
    }
}

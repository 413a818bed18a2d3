/*
 * Round-trips a generated file through EncryptFile.Encrypt and Decrypt and checks that the
 * returned descriptor's Hash is what unlocks the cipher text. The stored hash restores the exact
 * bytes, while a replaced hash makes Decrypt throw a CryptographicException.
 */
using System.IO;
using System.Linq;
using MeltaVex.Utils;
using Xunit;

namespace Backend.Tests
{
    public class EncryptFileTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheFileBackOnlyWithItsHash()
        {
            string dir = Programs.TempDir();
            string plain = Path.Combine(dir, "plain.bin"), crypted = Path.Combine(dir, "crypted.bin");
            // Byte i is i*7 wrapped to a byte, so i = 40 gives 280 - 256 = 24; the 20000 varied
            // bytes run well past the 8112 Block.
            byte[] data = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(plain, data);

            var fe = EncryptFile.Encrypt(plain, crypted);
            Assert.Equal(8112, fe.Block);
            Assert.NotEqual(data, File.ReadAllBytes(crypted).Take(data.Length));

            string back = Path.Combine(dir, "back.bin");
            EncryptFile.Decrypt(crypted, back, fe);
            Assert.Equal(data, File.ReadAllBytes(back));

            // Sixteen ones joined by commas keep the hash's comma-separated shape with other
            // values, so Decrypt must reject the key itself.
            fe.Hash = string.Join(",", Enumerable.Repeat(1, 16));
            string wrong = Path.Combine(dir, "wrong.bin");
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => EncryptFile.Decrypt(crypted, wrong, fe));
            // Decrypt may leave an output file behind, but it must not hold the plain text.
            Assert.NotEqual(data, File.ReadAllBytes(wrong));
        }
    }
}

/*
 * Encrypts and decrypts strings with AES-256-CBC through OpenSSL's CipherContext, using a fixed
 * key and IV. Plain text is handled as UTF-8 and ciphertext as Base64, so Decrypt reverses
 * Encrypt.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using OpenSSL.Crypto;

namespace AppReg.utils
{
	public static class DSCryptography
	{
		private static byte[] _iv = Encoding.UTF8.GetBytes("YOUR_16_BYTE_IV_");
		private static byte[] _key = Encoding.UTF8.GetBytes("YOUR_32_BYTE_ENCRYPTION_KEY_HERE");
		/// <summary>
		/// AES-256-CBC takes a 32-byte key and a 16-byte IV, so _key and _iv must keep those
		/// lengths.
		/// </summary>
		private static Cipher _cipher = Cipher.AES_256_CBC;

		public static string Encrypt(string text)
		{
			using (var cipherCtx = new CipherContext(_cipher))
			{
				byte[] input = Encoding.UTF8.GetBytes(text);
				// The final true selects encryption. The raw ciphertext is then Base64-encoded for
				// transport as text.
				return Convert.ToBase64String(cipherCtx.Crypt(input, _key, _iv, true));
			}
		}

		public static string Decrypt(string encryptedData)
		{
			using(var cipherCtx = new CipherContext(_cipher))
			{
				byte[] input = Convert.FromBase64String(encryptedData);
				byte[] output = cipherCtx.Decrypt(input, _key, _iv);
				return Encoding.UTF8.GetString(output);
			}
		}
	}
}

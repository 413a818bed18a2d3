/*
 * Builds the username token used by both header forms. Create fills a UsernameToken with a random
 * nonce, a UTC creation time and a digest of those together with the password. TokenValue gives
 * the Password and Nonce elements their type attributes. SecurityHeader wraps one token as an ASMX
 * SoapHeader, while PasswordDigestBehavior serializes the same class for WCF, so both clients send
 * the same token XML.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace XRXWSEHelper
{
    /// <summary>
    /// WS-Security UsernameToken with a password digest: Base64(SHA1(nonce + created + password)).
    /// </summary>
    [XmlType(Namespace = WsseNamespace)]
    [XmlRoot(Namespace = WsseNamespace)]
    public class UsernameToken
    {
        public const string WsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        public const string WsuNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        public const string PasswordDigestType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
        public const string Base64BinaryType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        public string Username;
        public TokenValue Password;
        public TokenValue Nonce;
        [XmlElement(Namespace = WsuNamespace)]
        public string Created;

        public static UsernameToken Create(string user, string password)
        {
            // 16 bytes from the cryptographic generator. The same raw bytes go into the digest
            // and, base64-encoded, into Nonce, so the receiver can recompute the digest.
            byte[] nonce = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(nonce);
            // UTC to the second with a literal Z suffix, always 20 characters. The one string is
            // both sent as Created and hashed, so the receiver hashes exactly the characters it
            // gets.
            string created = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
            byte[] createdBytes = Encoding.UTF8.GetBytes(created);
            // A null password is hashed as empty, so a token is still produced.
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password ?? "");
            // The order is nonce, then created, then password. With an 8-byte password the buffer
            // is 16 + 20 + 8 = 44 bytes.
            byte[] digestInput = new byte[nonce.Length + createdBytes.Length + passwordBytes.Length];
            nonce.CopyTo(digestInput, 0);
            createdBytes.CopyTo(digestInput, nonce.Length);
            passwordBytes.CopyTo(digestInput, nonce.Length + createdBytes.Length);
            using (SHA1 sha1 = SHA1.Create())
            {
                // Password carries the base64 of the 20-byte SHA-1 digest, always 28 characters,
                // and never the password itself. Nonce carries the base64 of the 16 random bytes,
                // 24 characters.
                return new UsernameToken
                {
                    Username = user,
                    Password = new TokenValue { Type = PasswordDigestType, Value = Convert.ToBase64String(sha1.ComputeHash(digestInput)) },
                    Nonce = new TokenValue { EncodingType = Base64BinaryType, Value = Convert.ToBase64String(nonce) },
                    Created = created
                };
            }
        }
    }

    /// <summary>Text of a token element with its Type or EncodingType attribute.</summary>
    public class TokenValue
    {
        /// <summary>
        /// A null string attribute is not written, so Password gets only Type and Nonce gets only
        /// EncodingType.
        /// </summary>
        [XmlAttribute]
        public string Type;
        [XmlAttribute]
        public string EncodingType;
        [XmlText]
        public string Value;
    }

    /// <summary>The wsse:Security header of an ASMX (SoapHttpClientProtocol) call.</summary>
    [XmlRoot("Security", Namespace = UsernameToken.WsseNamespace)]
    public class SecurityHeader : SoapHeader
    {
        public UsernameToken UsernameToken;

        /// <summary>
        /// Each call makes a new token. DeviceConfigurationServiceHelper calls this before every
        /// request so that no nonce is reused.
        /// </summary>
        public static SecurityHeader Create(string user, string password)
        {
            return new SecurityHeader { UsernameToken = UsernameToken.Create(user, password) };
        }
    }
}

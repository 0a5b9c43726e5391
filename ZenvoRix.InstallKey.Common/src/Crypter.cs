/*
 * The constructor derives an AES key, an IV and an HMAC key from one password and a vector.
 * Encrypt and ComputeMac use them, so a Crypter built with the same password and vector can verify
 * and reverse the text in Decrypt.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// Symmetric encryption of strings, keyed from a password and a vector. The text out is the
    /// base64 of the AES ciphertext followed by its HMAC, so a wrong key or altered text makes
    /// Decrypt throw a CryptographicException (or a FormatException for text that isn't base64).
    /// </summary>
    public class Crypter
    {
        private const int MacLength = 32;
        private readonly byte[] _key;
        private readonly byte[] _iv;
        private readonly byte[] _macKey;

        public Crypter(string password, string vector)
        {
            // The vector is hashed into a 32-byte salt, so a vector of any length serves.
            byte[] salt;
            using (SHA256 sha = SHA256.Create())
                salt = sha.ComputeHash(Encoding.UTF8.GetBytes(vector));
            // The three GetBytes calls take successive bytes of one PBKDF2 output at 1000
            // iterations, so the key, IV and MAC key differ. Both sides must keep the same order.
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password, salt, 1000))
            {
                _key = derive.GetBytes(32);
                _iv = derive.GetBytes(16);
                _macKey = derive.GetBytes(MacLength);
            }
        }

        public string Encrypt(string plainText)
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            byte[] cipher;
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(_key, _iv))
                cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);

            // Layout is ciphertext then 32 MAC bytes. A 10-byte plaintext pads to 16 cipher bytes,
            // giving 48 in all.
            byte[] text = new byte[cipher.Length + MacLength];
            Buffer.BlockCopy(cipher, 0, text, 0, cipher.Length);
            Buffer.BlockCopy(ComputeMac(cipher, cipher.Length), 0, text, cipher.Length, MacLength);
            return Convert.ToBase64String(text);
        }

        public string Decrypt(string cipherText)
        {
            byte[] text = Convert.FromBase64String(cipherText);
            int cipherLength = text.Length - MacLength;
            // Text of 32 bytes or fewer holds no ciphertext.
            if (cipherLength <= 0)
                throw new CryptographicException("The text is too short to be encrypted content");
            byte[] mac = ComputeMac(text, cipherLength);
            // All 32 bytes are ORed together rather than stopping at the first difference, so the
            // check's time doesn't depend on where the bytes differ.
            int difference = 0;
            for (int i = 0; i < MacLength; i++)
                difference |= mac[i] ^ text[cipherLength + i];
            if (difference != 0)
                throw new CryptographicException("The text was not encrypted with this key");

            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(_key, _iv))
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(text, 0, cipherLength));
        }

        private byte[] ComputeMac(byte[] cipher, int length)
        {
            using (HMACSHA256 hmac = new HMACSHA256(_macKey))
                return hmac.ComputeHash(cipher, 0, length);
        }
    }
}

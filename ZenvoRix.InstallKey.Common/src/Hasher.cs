using System;
using System.Security.Cryptography;
using System.Text;

namespace ZenvoRix.InstallKey.Common
{
    public enum EnumHashSize
    {
        HashSize256
    }

    /// <summary>
    /// Hashes text. A salted hash text is the base64 of a 16-byte salt followed by the hash of the
    /// salt and the text, so every salted hash of one size has the same length.
    /// </summary>
    public class Hasher
    {
        private const int SaltLength = 16;
        private readonly EnumHashSize _hashSize;

        public Hasher(EnumHashSize hashSize)
        {
            _hashSize = hashSize;
        }

        /// <summary>
        /// Unsalted, so the same text always gives the same hash.
        /// </summary>
        public string ComputeHash(string plainText)
        {
            return Convert.ToBase64String(Hash(new byte[0], plainText));
        }

        /// <summary>
        /// Text that is not a salted hash of this size throws a FormatException.
        /// </summary>
        public bool IsHashWithSaltMatch(string plainText, string hashWithSalt)
        {
            byte[] stored = Convert.FromBase64String(hashWithSalt);
            byte[] salt = new byte[SaltLength];
            if (stored.Length > SaltLength)
                Buffer.BlockCopy(stored, 0, salt, 0, SaltLength);
            byte[] hash = Hash(salt, plainText);
            if (stored.Length != SaltLength + hash.Length)
                throw new FormatException("The text is not a salted hash of this size");

            for (int i = 0; i < hash.Length; i++)
                if (hash[i] != stored[SaltLength + i])
                    return false;
            return true;
        }

        private byte[] Hash(byte[] salt, string plainText)
        {
            byte[] text = Encoding.UTF8.GetBytes(plainText);
            byte[] data = new byte[salt.Length + text.Length];
            Buffer.BlockCopy(salt, 0, data, 0, salt.Length);
            Buffer.BlockCopy(text, 0, data, salt.Length, text.Length);
            switch (_hashSize)
            {
                case EnumHashSize.HashSize256:
                    using (SHA256 sha = SHA256.Create())
                        return sha.ComputeHash(data);
                default:
                    throw new NotSupportedException("Hash size " + _hashSize);
            }
        }
    }
}

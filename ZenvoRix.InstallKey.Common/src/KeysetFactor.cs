using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// Turns install GUIDs into install keys of one keyset and back. An install key is the GUID's
    /// 32 hex digits and an 8-digit check computed from the keyset's factor, in groups of five
    /// joined by dashes.
    /// </summary>
    public class KeysetFactor
    {
        /// <summary>
        /// The vector that the keyset password is used with for the factor code and sureties.
        /// </summary>
        public const string KeysetVector = "ZenvoRix.InstallKey.KeysetVector";

        private const int GuidDigits = 32;
        private const int CheckDigits = 8;
        private const int GroupLength = 5;
        private readonly string _factor;

        public KeysetFactor(string factor)
        {
            _factor = factor;
        }

        public string ConvertToInstallKey(Guid installGuid)
        {
            string digits = installGuid.ToString("N").ToUpperInvariant() + ComputeCheck(installGuid);
            StringBuilder installKey = new StringBuilder();
            for (int i = 0; i < digits.Length; i += GroupLength)
            {
                if (i > 0)
                    installKey.Append('-');
                installKey.Append(digits, i, GroupLength);
            }
            return installKey.ToString();
        }

        /// <summary>
        /// Dashes, spaces and letter case are not checked. Anything else that is not a key of
        /// this keyset throws InstallKeyFormatException.
        /// </summary>
        public Guid ConvertFromInstallKey(string installKey)
        {
            if (installKey == null)
                throw new InstallKeyFormatException("No install key was given");
            string digits = installKey.Replace("-", "").Replace(" ", "").ToUpperInvariant();
            Guid installGuid;
            if (digits.Length != GuidDigits + CheckDigits
                || !Guid.TryParseExact(digits.Substring(0, GuidDigits), "N", out installGuid)
                || ComputeCheck(installGuid) != digits.Substring(GuidDigits))
                throw new InstallKeyFormatException("The text is not an install key of this keyset");
            return installGuid;
        }

        private string ComputeCheck(Guid installGuid)
        {
            byte[] mac;
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_factor)))
                mac = hmac.ComputeHash(installGuid.ToByteArray());
            StringBuilder check = new StringBuilder();
            for (int i = 0; i < CheckDigits / 2; i++)
                check.Append(mac[i].ToString("X2", CultureInfo.InvariantCulture));
            return check.ToString();
        }
    }
}

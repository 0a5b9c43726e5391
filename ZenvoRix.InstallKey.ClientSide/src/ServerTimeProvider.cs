using System;
using System.Globalization;
using ZenvoRix.InstallKey.ClientSide.InstallKeyValidator;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Asks the Validator web service for its UTC time, at the license's ValidatorUrl and
    /// Timeout. The answer comes encrypted with the keyset password.
    /// </summary>
    public class ServerTimeProvider : ITimeProvider
    {
        private ClientLicense _license;
        private string _password;

        public ServerTimeProvider(ClientLicense license, string password)
        {
            _license = license;
            _password = password;
        }

        public DateTime GetUtcTime()
        {
            string encryptedTime;
            using (Validator proxy = new Validator())
            {
                if (!string.IsNullOrEmpty(_license.ValidatorUrl))
                    proxy.Url = _license.ValidatorUrl;
                proxy.Timeout = _license.Timeout;
                encryptedTime = proxy.GetUtcTime(_license.KeysetName);
            }
            Crypter crypter = new Crypter(_password, KeysetFactor.KeysetVector);
            return DateTime.Parse(crypter.Decrypt(encryptedTime), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}

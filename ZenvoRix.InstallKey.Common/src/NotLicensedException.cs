using System;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// Raised when a licence detail is asked for while the client holds no valid licence.
    /// </summary>
    public class NotLicensedException : InstallKeyException
    {
        public NotLicensedException(String message)
            : base(message)
        {
        }
    }
}

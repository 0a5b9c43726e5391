using System;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// Raised when a licensing request fails or is refused.
    /// </summary>
    public class InstallKeyException : Exception
    {
        public InstallKeyException(String message)
            : base(message)
        {
        }
    }
}

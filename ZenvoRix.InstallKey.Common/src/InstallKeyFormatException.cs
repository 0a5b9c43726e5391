using System;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// Raised for text that is not an install key of the keyset.
    /// </summary>
    public class InstallKeyFormatException : InstallKeyException
    {
        public InstallKeyFormatException(String message)
            : base(message)
        {
        }
    }
}

using System;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// Raised when a surety or an API transfer object can't be read back: bad XML, a wrong
    /// password or key, or content that doesn't verify.
    /// </summary>
    public class TransferObjectException : Exception
    {
        public TransferObjectException()
            : base()
        {
        }
        public TransferObjectException(String message)
            : base(message)
        {
        }
        public TransferObjectException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

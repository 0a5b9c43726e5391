using System;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// This class is designated obsolete.  It will be removed in a future release.  
    /// To continue use, replace all references to SuretyException with TransferObjectException
    /// </summary>
    [Obsolete("The SuretyException object will be removed in a future release.  Replace all references to SuretyException with TransferObjectException.")]
    public class SuretyException : TransferObjectException
    {
        /// <summary>
        /// Every constructor only forwards to TransferObjectException, so catching that base type
        /// also catches this one.
        /// </summary>
        public SuretyException()
            : base()
        {
        }
        public SuretyException(String message)
            : base(message)
        {
        }
        /// <summary>
        /// Passes the inner exception through so the original cause is kept.
        /// </summary>
        public SuretyException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Provides license checking for client application.
    /// </summary>
    public interface IClientLicense
    {
        /// <summary>
        /// If the client is licensed, returns true.
        /// Otherwise, returns false.
        /// </summary>
        /// <returns>Client's license is valid, if true.</returns>
        bool GetIsLicensed();
    }
}

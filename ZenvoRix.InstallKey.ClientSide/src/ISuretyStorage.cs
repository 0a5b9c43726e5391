namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Where ClientLicense keeps the surety between runs. Initialize is called with the keyset
    /// name before each persist or restore; RestoreSurety gives null when nothing is stored.
    /// </summary>
    public interface ISuretyStorage
    {
        void Initialize(string keysetName);
        void PersistSurety(string surety);
        string RestoreSurety();
    }
}
